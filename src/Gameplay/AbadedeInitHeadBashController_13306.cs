using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeInitHeadBashController_13306 : IEnemyMoveController {
}
}
