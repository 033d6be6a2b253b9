using ModelUtilities;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class VehelitsBeingHitController_20A7A : IEnemyMoveController
    {
    }
}
