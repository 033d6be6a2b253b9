/*
 * Decides each frame whether Electra keeps waiting or starts falling through
 * ElectraInitiateFallController_16306.Sub_16306. While waiting, it only sets the b4_IgnoreWalls
 * enemy flag. That flag is set when the player check with false fails or the nearest horizontal
 * gap is over 64. The fall starts once a player is within 64 horizontally.
 */
namespace Sor2NewEra.Gameplay
{
    public class ElectraWaitToFallController_162E0 : IEnemyMoveController
    {
        public static void Sub_162E0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;

            // position.x >> 16 takes the upper 16 bits. If this plus cameraPosition.x is negative,
            // the fall starts at once without any player check.
            if (game.cameraPosition.x + (item.position.x >> 16) >= 0)
            {
                var data = default(EnemyController.CheckDistanceData);
                if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
                {
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
                }
                else if (data.distance_d2_d3.x > 64)
                {
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
                }
                else
                {
                    ElectraInitiateFallController_16306.Sub_16306(frameInfo, ref enemy, controller);
                }
            }
            else
            {
                ElectraInitiateFallController_16306.Sub_16306(frameInfo, ref enemy, controller);
            }
        }

        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            Sub_162E0(frameInfo, ref enemy, controller);
        }
    }
}
