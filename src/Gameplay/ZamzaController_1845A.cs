using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01845A in SOR2.
    public partial class ZamzaController_1845A : IEnemyMoveController
    {
        //0x01845C.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Forwards to the static Update that the initialization controller calls for mode 3.
            Update(frameInfo, ref enemy, controller);
        }
    }
}
