/*
 * Lines players up for a Stage 4 stadium exit. With ExitFrames 120 + 20 + 60 = 200, above 140 each
 * player is steered left or right toward its target x. At 140 the music fades and inputs are
 * restored from independentInputState. From 139 to 61 cameraPosition.y drops by one per frame, and
 * 60 starts the screen fade, after which updates stop.
 */
namespace Sor2NewEra.Gameplay
{
    public class Stage4StadiumExitStrategy : ASceneExitStrategy
    {
        public const int WalkingFrames = 120;
        public const int ElevatorFrames = 20;

        public override int ExitFrames => WalkingFrames + ElevatorFrames + 60;

        public override bool UpdateFrame(IUpdateFrameControllableInfo frameInfo, AllEntitiesAnimationsController animationsUpdator, PlayerController[] controllers)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            if (gameState.sceneTransitionFramesLeft < 60)
            {
                return false;
            }

            animationsUpdator.UpdateAnimations(ref gameState);
            if (gameState.sceneTransitionFramesLeft > WalkingFrames + ElevatorFrames)
            {
                gameState.players.Iterate(ref gameState, (ref GameModel gameState, ref PlayerModel player) =>
                {
                    ref SubItemModel subItem = ref player.characterModel.itemModel.subItemModel;
                    int playerId = subItem.objectIndex;
                    int targetX = 1920 + GetTargetOffsetXForPlayer(playerId);
                    int currentX = subItem.screenPosition.x >> 16;
                    // Masking with 4080 clears the low four bits and everything above bit 11, so x
                    // is compared in 16-pixel steps. A screen x of 1935 becomes 1920, which
                    // matches player 0's target.
                    currentX &= 4080;
                    InputButtons autoInput = default;
                    if (currentX != targetX)
                    {
                        autoInput = currentX > targetX ? InputButtons.HoldLeft : InputButtons.HoldRight;
                    }

                    PlayersAutoMove.ForceAutoMoveInput(ref gameState, ref player, autoInput);
                    return true;
                });
            }
            else if (gameState.sceneTransitionFramesLeft == WalkingFrames + ElevatorFrames)
            {
                ScheduleMusicFadeOut(frameInfo);
                gameState.players.Iterate(ref gameState, (ref GameModel gameState, ref PlayerModel player) =>
                {
                    player.inputState = player.independentInputState;
                    return true;
                });
            }
            else if (gameState.sceneTransitionFramesLeft == 60)
            {
                ScheduleScreenFadeOut(frameInfo);
            }
            else
            {
                --gameState.cameraPosition.y;
            }

            PlayersAutoMove.UpdatePlayersMovingIn(frameInfo, controllers);
            return false;
        }

        /// <summary>
        /// Offsets are in 16-pixel steps: players 0, 2, 1 and 3 stand 0, 32, 64 and 96 pixels right
        /// of 1920, and any other id uses 0.
        /// </summary>
        private int GetTargetOffsetXForPlayer(int playerId)
        {
            switch (playerId)
            {
                case 0:
                    return 0;
                case 1:
                    return 4 * 16;
                case 2:
                    return 2 * 16;
                case 3:
                    return 6 * 16;
                default:
                    return 0;
            }
        }
    }
}
