using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// No per-frame behaviour is shown for this controller.
    /// </summary>
    public class BearController_12462 : IEnemyMoveController
    {
    }
}
