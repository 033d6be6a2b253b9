using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Move controller for the drop-in entrance.
/// </summary>
public class AbadedeFallFromSkyController_139D2 : IEnemyMoveController {
    /// <summary>
    /// The boss drops in; on landing he stands and the crowd cheers.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        if (!GalsiaFallFromSkyController.Fall(frameInfo, ref enemy)) {
            return;
        }
        AbadedeController_13954.ReturnToStanding_1398E(ref enemy);
        AbadedeController_13954.PlayCheeringSound_13A34(frameInfo);
    }
}
}
