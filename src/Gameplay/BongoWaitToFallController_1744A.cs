/*
 * Keeps a hidden Bongo waiting until it should drop, then starts the drop through
 * BongoInitiateFallController_17470.Update.
 */
namespace Sor2NewEra.Gameplay;

public class BongoWaitToFallController_1744A : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        Update(frameInfo, ref enemy, controller);
    }

    public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var gameState = ref frameInfo.EditableGameState;

        ref var itemModel = ref enemy.characterModel.itemModel;
        // position.x >> 16 is the whole-unit part of the position. When its sum with
        // cameraPosition.x is negative, for example -300 + 200 = -100, the player check is skipped
        // and the drop starts at once.
        if (gameState.cameraPosition.x + (itemModel.position.x >> 16) >= 0) {
            // Missing player condition
            EnemyController.CheckDistanceData data = default;
            if (!controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false) || data.distance_d2_d3.x > 64) {
                // Without a found player within 64 horizontally, Bongo keeps waiting with
                // b4_IgnoreWalls set, and the test repeats on the next update.
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
                return;
            }
        }

        BongoInitiateFallController_17470.Update(frameInfo, ref enemy, controller);
    }
}
