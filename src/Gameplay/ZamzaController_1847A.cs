using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01847A in SOR2.
    public class ZamzaController_1847A : IEnemyMoveController
    {
        //0x01847C.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Drop from the sky: gravity until the height is back at the ground.
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;
            if (item.velocity3.y < 0)
                return;

            item.velocity3.y = 0;
            item.velocity = IntVector2Model.zero;
            subItem.SetAnimation(AnimationId.i1A);
            subItem.objectMode = 64;
        }
    }
}
