using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Move controller for the drop-in entrance.
/// </summary>
public class AbadedeFallFromSkyController_139D2 : IEnemyMoveController {
}
}
