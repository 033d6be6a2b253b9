using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x018040 in SOR2.
    public class ZamzaJumpRollController_18040 : IEnemyMoveController
    {
        //0x018042.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // The roll follows the same arc as the random jump, and its body hits whoever it crosses.
            controller.CheckHittingEntities_4FB2(frameInfo, ref enemy.characterModel, true, false, false);
            ZamzaStartJumpController_17FC4.Jump_18000(ref enemy);
        }
    }
}
