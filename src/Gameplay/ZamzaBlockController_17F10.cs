using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x017F10 in SOR2.
    public class ZamzaBlockController_17F10 : IEnemyMoveController
    {
        //0x017F12.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Hits that land while guarding are absorbed by the blocking flag.
            if (controller.CheckBeingHit(frameInfo, ref enemy.characterModel))
                return;

            if (--enemy.modeTimer >= 0)
                return;

            // When the guard drops he counters with the uppercut.
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b0_IsBlocking, false);
            subItem.SetAnimation(0x36);
            subItem.objectMode = 48;
        }
    }
}
