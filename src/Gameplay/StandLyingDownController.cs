/*
 * Holds an enemy lying down, then starts it getting up. While mode is not 0, the enemy stays down
 * if its screen x is at least 64 and no player is found or the nearest is over 96 across;
 * otherwise mode drops to 0. Once it is no longer held down, modeTimer counts down every frame; on
 * reaching exactly 0 it is reset to 20 with the knocked-down object mode and the air-out
 * animation. Walls are ignored on every frame, and no hit check is made here.
 */
using Sor2NewEra;
using Sor2NewEra.Gameplay;

namespace Sor2NewEra.Gameplay
{
    public class StandLyingDownController : IEnemyMoveController
    {
        public static void CallMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;

            bool keepLyingDown = false;

            // With mode already 0 the distance test is skipped and the countdown always runs; a
            // timer of 5, for example, starts the get-up on the fifth frame.
            if (enemy.mode != 0)
            {
                if (game.cameraPosition.x + (item.position.x >> 16) >= 64)
                {
                    EnemyController.CheckDistanceData distanceData = default;
                    keepLyingDown = !controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, false) ||
                        distanceData.distance_d2_d3.x > 96;
                }

                if (!keepLyingDown)
                {
                    enemy.mode = 0;
                }
            }

            if (!keepLyingDown && --enemy.modeTimer == 0)
            {
                enemy.modeTimer = 20;
                subItem.objectMode = ObjectMode.i26_KnockedDown;
                subItem.SetAnimation(AnimationId.i1A_AirOut);
            }

            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
        }    

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            CallMove(frameInfo, ref enemy, controller);
        }
    }
}
