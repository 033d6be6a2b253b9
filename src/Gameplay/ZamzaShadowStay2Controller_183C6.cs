using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0183C6 in SOR2.
    public class ZamzaShadowStay2Controller_183C6 : IEnemyMoveController
    {
        //0x0183C8.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;

            // Second wait, half faded in, before the last fade step.
            if (--enemy.modeTimer > 0)
                return;

            enemy.modeTimer = 30;
            subItem.paletteLine = 0;
            subItem.objectMode = 58;
        }
    }
}
