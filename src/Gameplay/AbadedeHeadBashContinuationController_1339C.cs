/*
 * Repeats head bashes while the boss keeps his grab. A lost grab, or the last repeat, sends him to
 * standing through loc_13378. Mode 0 turns aggressiveness into a repeat count in enemySpecific_C3,
 * mode 1 checks for hits, and any other mode spends one count each time animation 56 ends.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeHeadBashContinuationController_1339C : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        if ((item.status1 & ObjectStatus1.b5_IsGrabbing) == 0) {
            loc_13378(ref game, ref enemy, controller);
            return;
        }
        if (controller.CheckBeingHit(frameInfo, ref character)) {
            return;
        }
        switch (enemy.mode) {
        case 0:
            // The count is (min(aggressiveness, 7) + 5) >> 1. Aggressiveness 0 gives 2, 3 gives 4,
            // and 7 or more gives 6.
            int abadedeAggressiveness = enemy.enemyAgressiveness;
            if (abadedeAggressiveness > 7)
                abadedeAggressiveness = 7;
            abadedeAggressiveness += 5;
            abadedeAggressiveness >>= 1;
            enemy.enemySpecific_C3 = abadedeAggressiveness;
            enemy.mode = 1;
            break;
        case 1:
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
            break;
        default:
            if (componentData.IsAnimationOver()) {
                // With a count of 4, the animation ends four times: it restarts after the first
                // three and the fourth releases.
                enemy.enemySpecific_C3--;
                if (enemy.enemySpecific_C3 <= 0) {
                    loc_13378(ref game, ref enemy, controller);
                    break;
                }
                componentData.SetAnimation(56);
            }
            break;
        }
    }
    static void loc_13378(ref GameModel game, ref EnemyModel enemy, EnemyController controller) {
        sub_13382(ref enemy, controller);
        // Besides standing him up, loc_13378 calls SetEnemyMode_5. InitHeadBash's lost-grab path
        // calls only sub_13382.
        controller.SetEnemyMode_5(ref game, ref enemy);
    }
    public static void sub_13382(ref EnemyModel enemy, EnemyController controller) {
        EnemyController.ReturnToStanding(ref enemy);
        enemy.modeTimer = 0;
        enemy.mode = 0;
        enemy.enemySpecific_C3 = 0;
        enemy.enemySpecific_C4 = 0;
    }
}
}
