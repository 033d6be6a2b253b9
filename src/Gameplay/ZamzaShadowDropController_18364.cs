using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x018364 in SOR2.
    public class ZamzaShadowDropController_18364 : IEnemyMoveController
    {
        //0x018366.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // The shadow falls from the height the initialization set, with the usual gravity.
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;
            if (item.velocity3.y < 0)
                return;

            item.velocity3.y = 0;
            item.velocity = IntVector2Model.zero;
            enemy.modeTimer = 30;
            subItem.SetAnimation(AnimationId.i1A);
            subItem.objectMode = 54;
        }
    }
}
