using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0184C6 in SOR2.
    public class ZamzaController_184C6 : IEnemyMoveController
    {
        //0x0184C8.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            // Landing crouch of the drop-in entrance; he becomes an ordinary vulnerable enemy after it.
            if (!item.subItemModel.IsAnimationOver())
                return;

            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
        }
    }
}
