using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0183A4 in SOR2.
    public class ZamzaShadowStay1Controller_183A4 : IEnemyMoveController
    {
        //0x0183A6.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;

            // The landed shadow stays still for the timer the drop set, then starts to take shape.
            if (--enemy.modeTimer > 0)
                return;

            enemy.modeTimer = 30;
            subItem.paletteLine = -1;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 56;
        }
    }
}
