/*
 * Decides each frame whether a kickboxer that initialization mode 2 placed in the sky starts
 * falling. If camera x plus his pixel x is negative, he falls at once; otherwise he waits, with
 * walls ignored, until a player is within 80 pixels horizontally.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class KickboxerCheckDistanceToFallFromSkyController_19924 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            // position.x is 16.16 fixed point, so >> 16 gives whole pixels.
            if (game.cameraPosition.x + (item.position.x >> 16) >= 0)
            {
                EnemyController.CheckDistanceData data = default;

                if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false) ||
                    data.distance_d2_d3.x > 80)
                {
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
                    return;
                }
            }

            KickboxerInitFallFromSkyController_1994A.Update(ref enemy);
        }
    }
}
