/*
 * Grants 32 health and returns false, so no transition starts and delayEnemyTimer becomes
 * ExitFrames, 0.
 */
namespace Sor2NewEra.Gameplay
{
    public class Stage8ElevatorExitStrategy : ASceneExitStrategy
    {
        public override int ExitFrames => 0;

        public override bool InitializeExit(IUpdateFrameControllableInfo frameInfo)
        {
            AddHealth(frameInfo, 32);
            return false;
        }
    }
}
