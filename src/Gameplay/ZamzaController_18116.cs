using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x018116 in SOR2.
    public class ZamzaController_18116 : IEnemyMoveController
    {
        //0x018118.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Landing crouch after a jump: he stands again once it has played out.
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
                return;

            if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
                ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
        }
    }
}
