/*
 * Keeps Electra idle at the bar until both of the scene's enemy spawn lists are exhausted and a
 * player is within 0x60 horizontally. She then switches to objectMode 24 with animation 6, and her
 * mode and modeTimer are set to zero.
 */
using UnityEngine;
using Sor2NewEra;

namespace Sor2NewEra.Gameplay
{
    public class ElectraBarWaitingController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            
            SceneData scene = ContentPacks.GetScene(in game);

            var loadCues = scene.Loadcues.items;

            var enemies1 = scene.Loadcues.enemies1;
            var enemies2 = scene.Loadcues.enemies2;

            // If either spawn index is still below its list length, enemies remain to be spawned,
            // so she keeps waiting.
            if (game.spawnEnemyIndex1 < enemies1.Length || game.spawnEnemyIndex2 < enemies2.Length)
            {
                return;
            }
            
            EnemyController.CheckDistanceData data = default;

            // A false result or an x distance above 0x60 (96) keeps her waiting; a distance of
            // exactly 96 triggers the change.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false) || data.distance_d2_d3.x > 0x60)
            {
                return;
            }

            subItem.objectMode = 24;
            subItem.SetAnimation(6);
            enemy.mode = 0;
            enemy.modeTimer = 0;
        }
    }
}
