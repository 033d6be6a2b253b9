/*
 * Waits for a player before letting Zamza act. Once the check passes it puts him in standing
 * object mode 2, clears mode, modeTimer and the executing-move flag, and makes him vulnerable. The
 * initialization calls Update directly in the frame it sets him up; after that it runs as his mode
 * controller.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x017BAC in SOR2.
    public class ZamzaController_17BAC : IEnemyMoveController
    {
        //0x017BAE.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        //0x017BB0.
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel editableGame = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            EnemyController.CheckDistanceData checkDistData;

            //0x017BBC.
            int calculation = editableGame.cameraPosition.x + (item.position.x >> 16);
            // The sum is camera x plus the whole-unit part of his x; below 16 the distance test is
            // skipped and he activates at once, e.g. -300 + 310 = 10.
            if (calculation >= 16)
            {
                checkDistData = new EnemyController.CheckDistanceData();

                //0x017BC4.
                if (!controller.CheckDistanceToPlayers(ref editableGame, ref enemy, ref checkDistData, false))
                    return;

                //0x017BD4.
                var distanceX = checkDistData.distance_d2_d3.x;
                // A player must be found and be no farther than 160 on x; otherwise he keeps
                // waiting and nothing else changes this frame.
                if ((distanceX - 160) > 0)
                    return;
            }

            //0x017BF0.
            subItem.SetAnimation(AnimationId.i0_Standing);

            //0x017BF8.
            subItem.objectMode = 2;

            //0x017C00.
            enemy.mode = 0;
            enemy.modeTimer = 0;

            //0x017C14.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);

            //0x017C28.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
        }
    }
}
