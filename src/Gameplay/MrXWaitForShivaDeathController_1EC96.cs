/*
 * While Shiva fights, Mr X sits with animation 82. CheckLaught_1ECF8 may claim the frame first.
 * Once the enemies1 loadcues have all been spawned and the active-enemy count is 1, he moves to
 * object mode 30. A two-second music stop and a scene end stamped with the current globalTimer are
 * then scheduled, and a 92-frame pause is armed in hitPauseTimer.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class MrXWaitForShivaDeathController_1EC96 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            GameController controller_ = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Check if Shiva killed one of the active players (player killed Shiva before laughing !)
            if (MrXWaitToSendShivaController_1EBC0.CheckLaught_1ECF8(frameInfo, ref enemy, controller))
            {
                return;
            }

            subItem.SetAnimation(82);
            CharacterLoadcueData[] enemy1Loadcues = ContentPacks.GetScene(in game).Loadcues.enemies1;
            // Both conditions are required: the spawn index past the last loadcue means no enemy
            // from that list is still to come.
            if ((game.spawnEnemyIndex1 >= enemy1Loadcues.Length) && controller_.GetNumberOfActiveEnemies(in game) == 1)
            {
                subItem.objectMode = 30;

                // Switch to Mr X's 'Wait For Shiva Death' controller
                subItem.SetAnimation(82);

                frameInfo.Schedule(() =>
                {
                    return new StopMusicEffect(2.0f);
                });

                item.hitPauseTimer = 92;
                int globalTimer = game.globalTimer;
                frameInfo.Schedule(() =>
                {
                    return new SceneEndEffect(globalTimer);
                });
                return;
            }

            enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
        }
    }
}
