/*
 * Runs the boss's jump attack. Mode 0 aims: it turns the distance to the player into a speed that
 * covers it in 41 frames and starts the upward speed at -0x50000. Mode 1 moves him through the air
 * with loc_13686 until he lands. Mode 2 waits for the landing animation, then chains into object
 * mode 36 or 38 if a player is close, or stands him. Hits are checked first, grabs only on the
 * ground, and hit pause freezes the move.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public partial class AbadedeJumpAttackController_135F6 : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        if (controller.CheckBeingHit(frameInfo, ref character)) {
            return;
        }
        // A zero height offset means he is on the ground, so grabbing is only possible before
        // take-off or after landing.
        if (item.velocity3.y == 0) {
            if (controller.CheckGrab(frameInfo, ref character)) {
                return;
            }
        }
        if (item.hitPauseTimer != 0) {
            item.hitPauseTimer--;
            return;
        }
        EnemyController.CheckDistanceData checkDistanceData;
        switch (enemy.mode) {
        default:
            break;
        case 0:
            // lastAttackedCharacterId holds the upward speed here. At -0x50000 rising by 0x4000 a
            // frame, the height sum -20n + n(n-1)/2 (in 0x4000 units) reaches 0 after exactly 41
            // frames. This matches the divisor 41 used for the speed.
            character.lastAttackedCharacterId = -0x50000;
            enemy.mode = 1;
            checkDistanceData = new EnemyController.CheckDistanceData();
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false);
            int distanceToPlayer = checkDistanceData.distance_d2_d3.x;
            // For example, a distance of 82 gives 0x20000 a frame, and 82 covered in 41 frames.
            sub_1377A(ref distanceToPlayer, 41);
            if (!checkDistanceData.isTargetToTheRight_d1_0) {
                distanceToPlayer = -distanceToPlayer;
            }
            item.velocity.x = distanceToPlayer;
            distanceToPlayer = checkDistanceData.distance_d2_d3.y;
            sub_1377A(ref distanceToPlayer, 41);
            if (!checkDistanceData.isTargetToTheRight_d1_0) {
                distanceToPlayer = -distanceToPlayer;
            }
            item.velocity.y = distanceToPlayer;
            componentData.IsFacingRight = checkDistanceData.isTargetToTheRight_d1_0;
            break;
        case 1:
            if (componentData.IsAnimationOver()) {
                ReturnToNormal_136E4(ref enemy);
                break;
            }
            loc_13686(frameInfo, ref enemy, controller);
            break;
        case 2:
            if (componentData.IsAnimationOver()) {
                checkDistanceData = new EnemyController.CheckDistanceData();
                // A failed check, or a Manhattan distance above 28, ends the move standing.
                if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false) || (checkDistanceData.manhattanDistance_d0 > 28)) {
                    ReturnToNormal_136E4(ref enemy);
                    break;
                }
                enemy.mode = 0;
                // A random value below 50 picks object mode 36 and the rest pick 38, both with
                // animation 48. Mode is reset so the next move starts at its first step.
                if (EnemyController.GetRandomValue_1(ref game, 0, 100) < 50) {
                    componentData.SetAnimation(48);
                    componentData.objectMode = 36;
                } else {
                    componentData.SetAnimation(48);
                    componentData.objectMode = 38;
                }
            } else {
                loc_13686(frameInfo, ref enemy, controller);
            }
            break;
        }
    }
    static void ReturnToNormal_136E4(ref EnemyModel enemy) {
        enemy.mode = 0;
        enemy.modeTimer = 0;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        componentData.SetAnimation(AnimationId.i0_Standing);
        componentData.objectMode = 2;
    }
    /// <summary>
    /// Divides the low 16 bits of d4 by the low 16 bits of d5 and returns a 16.16 fixed-point
    /// result. For example, 100/41 is 2 with remainder 18, so the result is 0x20000 +
    /// (18&lt;&lt;16)/41 = 0x20000 + 28771. A d5 of 0 leaves d4 masked but undivided.
    /// </summary>
    static void sub_1377A(ref int d4, int d5) {
        d4 = d4 & 65535;
        d5 &= 65535;
        if (d5 == 0)
            return;
        var remainder = d4 % d5;
        d4 = d4 / d5;
        d4 = d4 << 16;
        remainder <<= 16;
        if (remainder == 0)
            return;
        d4 += (remainder / d5 & 65535);
    }

    /// <summary>
    /// One frame in the air: the aimed speed moves the boss, the height follows the upward speed
    /// kept in lastAttackedCharacterId (gravity 0x4000), and it hits on the way. On landing all
    /// motion stops and mode 2 picks the follow-up once the animation ends.
    /// </summary>
    static void loc_13686(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        if (enemy.mode == 1) {
            item.velocity2 = item.velocity;
            // velocity3.y is the height offset, with negative values up; the speed is added before
            // gravity grows it.
            item.velocity3.y += character.lastAttackedCharacterId;
            character.lastAttackedCharacterId += 0x4000;
            if (item.velocity3.y >= 0) {
                item.velocity3.y = 0;
                // On landing all three velocities are zeroed, so he stops in place for mode 2.
                item.velocity2 = IntVector2Model.zero;
                item.velocity = IntVector2Model.zero;
                enemy.mode = 2;
            }
        }
        controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
    }
}
}
