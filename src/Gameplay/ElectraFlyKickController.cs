using UnityEngine;
using Sor2NewEra;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// No move logic is defined in this class.
    /// </summary>
    public class ElectraFlyKickController : IEnemyMoveController
    {
        /// <summary>
        /// The fly kick runs as the shared attack: its animation plays out while hits are checked.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            EnemyAttackController.Update(frameInfo, ref enemy, controller);
        }
    }
}
