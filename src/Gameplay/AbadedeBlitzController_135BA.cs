using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Move controller for the run-finish phase.
/// </summary>
public class AbadedeBlitzController_135BA : IEnemyMoveController {
}
}
