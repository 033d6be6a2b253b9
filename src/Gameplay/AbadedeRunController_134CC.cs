/*
 * Runs the boss's charge. Mode 0 counts modeTimer below zero, then sets a speed from
 * MinTimerMode_6_FC, faces the player and takes the horizontal distance as a run budget. Mode 1
 * moves him, spends MinTimerMode_6_FC / 20 of the budget each frame and checks for hits. The run
 * ends in Blitz_1358A when the budget runs out, when a hit lands, after the hit pause in mode 2,
 * or when no player is found.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeRunController_134CC : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        if (controller.CheckHitsAndGrabs(frameInfo, ref character)) {
            return;
        }
        int velocity;
        switch (enemy.mode) {
        default:
            break;
        case 0:
            EnemyController.CheckDistanceData checkDistanceData = new EnemyController.CheckDistanceData();
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false)) {
                Blitz_1358A(frameInfo, ref enemy);
                return;
            }
            enemy.modeTimer--;
            if (enemy.modeTimer >= 0) {
                break;
            }
            // Speed is FC<<16, divided by 16, then times 1.5. For example, FC 20 gives 0x140000 >>
            // 4 = 0x14000, plus 0xA000 = 0x1E000.
            velocity = enemy.MinTimerMode_6_FC << 16;
            velocity >>= 4;
            velocity += (velocity >> 1);
            item.velocity.x = velocity;
            componentData.IsFacingRight = checkDistanceData.isTargetToTheRight_d1_0;
            if (!componentData.IsFacingRight)
                item.velocity.x = -item.velocity.x;
            enemy.mode = 1;
            // The budget is the horizontal distance at launch. With FC 20 the step is 1, so a
            // distance of 120 lasts 120 frames.
            enemy.modeTimer = checkDistanceData.distance_d2_d3.x;
            break;
        case 1:
            velocity = enemy.MinTimerMode_6_FC / 20;
            enemy.modeTimer -= velocity;
            if (enemy.modeTimer <= 0) {
                Blitz_1358A(frameInfo, ref enemy);
                return;
            }
            if (componentData.IsAnimationOver()) {
                componentData.SetAnimation(60);
            }
            // velocity2 is refreshed from velocity each frame, and zeroing it stops the motion.
            item.velocity2.x = item.velocity.x;
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
            if ((item.status1 & ObjectStatus1.b1_IsHittingSomeone) == 0) {
                break;
            }
            // A hit without hit pause blitzes at once. A hit with hit pause freezes him in mode 2
            // until the pause runs out.
            if (item.hitPauseTimer == 0) {
                Blitz_1358A(frameInfo, ref enemy);
            } else {
                enemy.mode = 2;
                item.velocity2 = IntVector2Model.zero;
            }
            break;
        case 2:
            if (item.hitPauseTimer != 0) {
                item.hitPauseTimer--;
                return;
            }
            Blitz_1358A(frameInfo, ref enemy);
            break;
        }
    }
    /// <summary>
    /// Stops the motion, resets mode and timer for the blitz controller, sets object mode 46 with
    /// animation 62 and CB to 180, and cheers on level 3.
    /// </summary>
    static void Blitz_1358A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy) {
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
        item.velocity2 = IntVector2Model.zero;
        enemy.mode = 0;
        enemy.modeTimer = 0;
        subItem.SetAnimation(62);
        subItem.objectMode = 46;
        enemy.bikerSpecialCounter_CB = 180;
        AbadedeController_13954.PlayCheeringSound_13A34(frameInfo);
    }
}
}
