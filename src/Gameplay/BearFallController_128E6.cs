using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// No per-frame behaviour is shown for this controller.
    /// </summary>
    public class BearFallController_128E6 : IEnemyMoveController
    {
        /// <summary>
        /// Only the shared drop runs here; the bear stands on landing.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (GalsiaFallFromSkyController.Fall(frameInfo, ref enemy))
                EnemyController.ReturnToStanding(ref enemy);
        }
    }
}
