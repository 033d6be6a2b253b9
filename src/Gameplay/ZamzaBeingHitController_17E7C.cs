using UnityEngine;
using static Sor2NewEra.Gameplay.EnemyController;
using static Sor2NewEra.Gameplay.EnemyController.DangerousAreas;

namespace Sor2NewEra.Gameplay
{
    //0x017E7C in SOR2.
    public partial class ZamzaBeingHitController_17E7C : IEnemyMoveController
    {
        //0x017E7E.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // The instance entry point forwards to the static Update, so other controllers can
            // call the same logic directly.
            Update(frameInfo, ref enemy, controller);
        }
    }
}
