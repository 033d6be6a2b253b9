/*
 * Decides whether Hakuyo's entrance jump starts now. It starts at once when Hakuyo is left of the
 * screen edge, or when an active player is within 80 on x. Otherwise only the IgnoreWalls status
 * flag is set. Update is static so HakuyoInitializationController_1851E can run it on the same
 * frame it sets up this entrance.
 */
namespace Sor2NewEra.Gameplay
{
    public class HakuyoController_18BCE : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var itemModel = ref enemy.characterModel.itemModel;
            // position.x is 16.16 fixed point, so >> 16 keeps whole pixels: camera x -50 with
            // position x 30 << 16 gives -20, below zero, so the jump starts.
            if (game.cameraPosition.x + (itemModel.position.x >> 16) < 0)
            {
                HakuyoInitJumpController_18BF4.Update(frameInfo, ref enemy, controller);
                return;
            }

            var enemyData = new Gameplay.EnemyController.CheckDistanceData();
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref enemyData)
                || enemyData.distance_d2_d3.x > 80)
            {
                enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
                return;
            }

            HakuyoInitJumpController_18BF4.Update(frameInfo, ref enemy, controller);
        }
    }
}
