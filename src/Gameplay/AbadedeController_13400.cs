using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Enemy move controller.
/// </summary>
public class AbadedeController_13400 : IEnemyMoveController {
    /// <summary>
    /// The uppercut (object mode 24) plays out as the shared attack.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        EnemyAttackController.Update(frameInfo, ref enemy, controller);
    }
}
}
