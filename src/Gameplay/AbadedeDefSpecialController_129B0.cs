using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Move controller for the defensive special.
/// </summary>
public class AbadedeDefSpecialController_129B0 : IEnemyMoveController {
}
}
