/*
 * Starts the boss according to the mode it was spawned with. Mode 1 waits in object mode 42 as an
 * invulnerable boss with the invincibility timer on, and runs the distance check at once. Mode 2
 * hides him above the screen in object mode 50 and runs the drop starter. Any other mode stands
 * him and runs the standing controller if its instance exists.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeInitializationController_129DA : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
        // The spawn mode is read before enemy.mode is cleared for the move that follows.
        int mode = enemy.mode;
        enemy.mode = 0;
        enemy.abadedeSpecific_C1 = 0;
        // A target id of -1 means the being-hit controller treats the first attacker, with any
        // other id, as new.
        enemy.abadedeSpecificTargetId_C8 = -1;
        switch (mode) {
        case 1:
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, true);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            subItem.objectMode = 42;
            subItem.SetAnimation(AnimationId.i0_Standing);
            AbadedeDistanceActivationController_138C0.Update(frameInfo, ref enemy, controller);
            break;
        case 2:
            // The upward speed and the screen position are both shifted by 0x1000000, so he starts
            // out of view and not rendered.
            item.velocity3.y = -0x1000000;
            subItem.screenPosition.y -= 0x1000000;
            subItem.ignoreRendering = true;
            subItem.objectMode = 50;
            subItem.SetAnimation(0);
            AbadedeController_139AA.Update(frameInfo, ref enemy, controller);
            break;
        default:
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItem.objectMode = 2;
            subItem.SetAnimation(AnimationId.i0_Standing);
            if (AbadedeStandingController_12C00.Instance != null)
                AbadedeStandingController_12C00.Instance.UpdateMove(frameInfo, ref enemy, controller);
            break;
        }
    }
}
}
