using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01845A in SOR2.
    public partial class ZamzaController_1845A : IEnemyMoveController
    {
        //0x01845C.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Forwards to the static Update that the initialization controller calls for mode 3.
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Drop-in entrance, first phase: he waits high above the screen until a player is within
        /// 96 on the x axis, then starts falling (mode 62).
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel editableGame = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            EnemyController.CheckDistanceData checkDistData = new EnemyController.CheckDistanceData();
            if (!controller.CheckDistanceToPlayers(ref editableGame, ref enemy, ref checkDistData, false) ||
                checkDistData.distance_d2_d3.x > 96)
            {
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
                return;
            }

            item.velocity = IntVector2Model.zero;
            subItem.SetAnimation(AnimationId.i1E_FallingFromSky);
            subItem.objectMode = 62;
        }
    }
}
