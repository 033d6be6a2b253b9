/*
 * Holds an enemy above the screen until a player is close. While cameraPosition.x plus the enemy's
 * whole-pixel x (position.x >> 16) is 0 or more, it waits with walls ignored until a player is
 * found within 64 horizontally. Then, or at once when that sum is negative,
 * GalsiaController_143B4.Update starts the drop in its default mode 32.
 */
namespace Sor2NewEra.Gameplay
{
    public class GalsiaFallFromSkyDistanceActivationController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            if (game.cameraPosition.x + (itemModel.position.x >> 16) >= 0)
            {
                EnemyController.CheckDistanceData distanceData = default;
                if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, false) || distanceData.distance_d2_d3.x > 64)
                {
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
                    return;
                }
            }
            GalsiaController_143B4.Update(frameInfo, ref enemy, controller);
        }
    }
}
