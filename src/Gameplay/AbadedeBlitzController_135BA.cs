using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Move controller for the run-finish phase.
/// </summary>
public class AbadedeBlitzController_135BA : IEnemyMoveController {
    /// <summary>
    /// The blow that ends the run: it hits until its animation ends, then the boss stands.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref CharacterModel character = ref enemy.characterModel;
        if (controller.CheckHitsAndGrabs(frameInfo, ref character)) {
            return;
        }
        if (character.itemModel.subItemModel.IsAnimationOver()) {
            AbadedeController_13954.ReturnToStanding_1398E(ref enemy);
            return;
        }
        controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
    }
}
}
