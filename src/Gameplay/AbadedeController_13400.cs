using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Enemy move controller.
/// </summary>
public class AbadedeController_13400 : IEnemyMoveController {
}
}
