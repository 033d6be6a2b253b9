using UnityEngine;
using Sor2NewEra;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// No move logic is defined in this class.
    /// </summary>
    public class ElectraHandBitController : IEnemyMoveController
    {

    }
}
