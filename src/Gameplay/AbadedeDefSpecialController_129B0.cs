using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
/// <summary>
/// Move controller for the defensive special.
/// </summary>
public class AbadedeDefSpecialController_129B0 : IEnemyMoveController {
    /// <summary>
    /// The break-out from a hold: the boss, invincible for its duration, hits those around him
    /// until the animation ends and then stands.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref CharacterModel character = ref enemy.characterModel;
        if (character.itemModel.subItemModel.IsAnimationOver()) {
            AbadedeController_13954.loc_1397C(ref enemy);
            return;
        }
        controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
    }
}
}
