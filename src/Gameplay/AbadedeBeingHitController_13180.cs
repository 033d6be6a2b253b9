/*
 * Runs while the boss reels from a hit. It tracks one attacker at a time and watches the bit with
 * value 2 in that attacker's status1. Each time the bit falls from set to clear,
 * abadedeSpecific_C6 drops by one, and reaching 0 or -1 triggers the shared break-out. Otherwise
 * it may grab late in the animation, then moves to the front-grabbed pose or to standing.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeBeingHitController_13180 : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        Update(frameInfo, ref enemy, controller);
    }
    public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        if (controller.CheckBeingHit(frameInfo, ref character)) {
            return;
        }
        // On a new attacker the id is stored and the remembered bit is reset to 0, so no falling
        // edge is counted this frame.
        if (enemy.abadedeSpecificTargetId_C8 != character.attackerCharacterId) {
            enemy.abadedeSpecificTargetId_C8 = character.attackerCharacterId;
            enemy.abadedeSpecific_C7 = 0;
        } else {
            int targetStatus1 = 0;
            game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel item) => {
                targetStatus1 = (int)item.status1;
            });
            targetStatus1 = targetStatus1 & 2;
            if (targetStatus1 != enemy.abadedeSpecific_C7) {
                enemy.abadedeSpecific_C7 = targetStatus1;
                // Only a falling edge counts: the bit went from 2 to 0. A rising edge only updates
                // the stored value.
                if (targetStatus1 == 0) {
                    enemy.enemySpecific_C3 = 0;
                    enemy.abadedeSpecific_C6--;
                    // Only the steps 1→0 and 0→-1 fire the break-out. From -1 on, the values -2,
                    // -3 and so on never fire again.
                    if ((enemy.abadedeSpecific_C6 <= 0) && (enemy.abadedeSpecific_C6 > -2)) {
                        AbadedeBeingBackGrabbedController_13826.DefensiveSpecial_13880(frameInfo, ref enemy);
                        return;
                    }
                }
            }
        }
        if (componentData.nextAnimationId >= 18) {
            if (controller.CheckGrab(frameInfo, ref character)) {
                return;
            }
        }
        // A set throw bit skips waiting for the hit animation and goes straight to the grabbed
        // pose.
        bool flag = (item.status5 & ObjectStatus5.b7_InitiateThrow) != 0;
        if (!flag) {
            if (!componentData.IsAnimationOver())
                return;
            flag = (item.status1 & ObjectStatus1.b4_IsBeingGrabbed) != 0;
        }
        if (flag) {
            componentData.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
            componentData.objectMode = 12;
        } else {
            enemy.mode = 0;
            enemy.modeTimer = 0;
            componentData.SetAnimation(AnimationId.i0_Standing);
            componentData.objectMode = 2;
        }
    }
}
}
