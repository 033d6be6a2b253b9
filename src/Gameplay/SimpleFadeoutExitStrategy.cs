/*
 * Heals the players, then schedules the screen fade and, if the next scene's track differs, a
 * music fade. The exit lasts FadeFrames.
 */
namespace Sor2NewEra.Gameplay
{
    public class SimpleFadeoutExitStrategy : ASceneExitStrategy
    {
        public override int ExitFrames => FadeFrames;

        public override bool InitializeExit(IUpdateFrameControllableInfo frameInfo)
        {
            base.InitializeExit(frameInfo);
            ScheduleScreenFadeOut(frameInfo);
            ScheduleMusicFadeOut(frameInfo);
            return true;
        }
    }
}
