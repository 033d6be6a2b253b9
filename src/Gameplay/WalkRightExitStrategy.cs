/*
 * Everyone walks right for a walk-right exit. InitializeExit starts the music fade, and frames 240
 * to 61 hold right. Frame 60 starts the screen fade and skips the update, and below 60 nothing
 * moves.
 */
namespace Sor2NewEra.Gameplay
{
    public class WalkRightExitStrategy : ASceneExitStrategy
    {
        const int WalkingFrames = 60 * 3;

        /// <summary>
        /// 240 frames are the 180 walking frames plus 60 fade frames.
        /// </summary>
        public override int ExitFrames => 60 * 4;

        public override bool InitializeExit(IUpdateFrameControllableInfo frameInfo)
        {
            base.InitializeExit(frameInfo);
            ScheduleMusicFadeOut(frameInfo);
            return true;
        }

        public override bool UpdateFrame(IUpdateFrameControllableInfo frameInfo, AllEntitiesAnimationsController animationsUpdator, PlayerController[] controllers)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            if (gameState.sceneTransitionFramesLeft < 60)
            {
                return false;
            }

            if (gameState.sceneTransitionFramesLeft == 60)
            {
                ScheduleScreenFadeOut(frameInfo);
                return false;
            }

            animationsUpdator.UpdateAnimations(ref gameState);
            gameState.players.Iterate(ref gameState, (ref GameModel game, ref PlayerModel player) =>
            {
                PlayersAutoMove.ForceAutoMoveInput(ref game, ref player, InputButtons.HoldRight);
                return true;
            });

            PlayersAutoMove.UpdatePlayersMovingIn(frameInfo, controllers);
            return false;
        }
    }
}
