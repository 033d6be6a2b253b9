/*
 * Walks players down and right for a Stage 4 elevator exit. With a countdown starting at
 * ExitFrames, 180 + 180 + 60 = 420, frames 420 to 241 clear all input so players stand. Frame 240
 * starts the music fade, frames 239 to 61 hold down and right, and frame 60 starts the screen
 * fade.
 */
namespace Sor2NewEra.Gameplay
{
    public class Stage4ElevatorExitStrategy : ASceneExitStrategy
    {
        public const int WalkingFrames = 60 * 3;
        public const int StoppingFrames = 60 * 3;

        public override int ExitFrames => WalkingFrames + StoppingFrames + 60;

        public override bool UpdateFrame(IUpdateFrameControllableInfo frameInfo, AllEntitiesAnimationsController animationsUpdator, PlayerController[] controllers)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            // Below 60 frames left the update is skipped entirely, so players and animations
            // freeze while the fade runs.
            if (gameState.sceneTransitionFramesLeft < 60)
            {
                return false;
            }

            animationsUpdator.UpdateAnimations(ref gameState);
            InputButtons autoInput = default;
            // On frames 240 and 60 autoInput stays default, so players also get no input on those
            // frames.
            if (gameState.sceneTransitionFramesLeft == 240)
            {
                ScheduleMusicFadeOut(frameInfo);
            }
            else if (gameState.sceneTransitionFramesLeft == 60)
            {
                ScheduleScreenFadeOut(frameInfo);
            }
            else if (gameState.sceneTransitionFramesLeft < 240)
            {
                autoInput = InputButtons.HoldDown | InputButtons.HoldRight;
            }

            gameState.players.Iterate(ref gameState, (ref GameModel game, ref PlayerModel player) =>
            {
                PlayersAutoMove.ForceAutoMoveInput(ref game, ref player, autoInput);
                return true;
            });

            PlayersAutoMove.UpdatePlayersMovingIn(frameInfo, controllers);
            return false;
        }
    }
}
