using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0181A2 in SOR2.
    public class ZamzaPrepareRollAttackController_181A2 : IEnemyMoveController
    {
        //0x0181A4.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;

            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
                return;

            // He curls up; the roll itself starts when the animation ends.
            if (!subItem.IsAnimationOver())
                return;

            subItem.SetAnimation(36);
            subItem.objectMode = 44;
        }
    }
}
