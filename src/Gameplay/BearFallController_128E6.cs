using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// No per-frame behaviour is shown for this controller.
    /// </summary>
    public class BearFallController_128E6 : IEnemyMoveController
    {
    }
}
