/*
 * Handles a kickboxer's knee grab. The jump-knee controller flies forward with the knee active
 * and, once the animation ends, grabs a nearby grabbable target: it sets the grab flags and ids on
 * both sides and sets modeTimer to 15. KickboxerGrabKneeController_197F6 holds a grab for as long
 * as both flags stay set, and each time its count reaches zero it starts a knee strike in
 * objectMode 22 with a new count taken from aggressiveness. CancelGrab_1983E clears both grab
 * flags on the kickboxer's own item and returns him to standing; the knockout-kick controller uses
 * it too.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class KickboxerGrabKneeController_197F6 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (controller.CheckBeingHit(frameInfo, ref character))
            {
                return;
            }

            // The grab holds only while he has the grabbing flag and the grabbed character still
            // has its being-grabbed flag; losing either one cancels the grab.
            if (item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing))
            {
                // Stays false unless the callback runs, so a victim that cannot be looked up also
                // cancels the grab.
                bool isTargetGrabbed = false;
                game.ActOnItem(character.attackedCharacterId,
                    (ref GameModel game, ref ItemModel item) =>
                    {
                        isTargetGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
                    });

                if (isTargetGrabbed)
                {
                    // Decrements before comparing with zero, so a count of 15 fires on the
                    // fifteenth frame.
                    if (--enemy.modeTimer == 0)
                    {
                        // The next count is aggressiveness / 4 + 1; for example, aggressiveness 5
                        // gives 2.
                        enemy.modeTimer = (enemy.enemyAgressiveness >> 2) + 1;
                        subItem.SetAnimation(AnimationId.i30_Attack9);
                        subItem.objectMode = 22;
                    }

                    return;
                }
            }

            CancelGrab_1983E(ref enemy);
        }
        public static void CancelGrab_1983E(ref EnemyModel enemy)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);

            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }
    }

    public partial class KickboxerJumpKneeController_1968E : IEnemyMoveController
    {
        /// <summary>
        /// The animation frame window in which the knee is active, with the start included and the
        /// end excluded.
        /// </summary>
        private const int blitzInitialFrame = 18;
        private const int blitzFinalFrame = 78;

        /// <summary>
        /// Jumping knee: between animation frames 18 and 78 he flies forward 2 px per frame and
        /// his knee can hit; when the animation ends he tries to grab a target in reach.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (controller.CheckBeingHit(frameInfo, ref character))
            {
                return;
            }

            // While hitPauseTimer is nonzero the whole move is frozen, counting down one per
            // frame.
            if (item.hitPauseTimer != 0)
            {
                --item.hitPauseTimer;
                return;
            }

            // The grab is attempted only once the animation is over, even if the knee connected
            // earlier.
            if (subItem.IsAnimationOver())
            {
                loc_19734(frameInfo, ref enemy, controller);
                return;
            }

            int progress = subItem.currentAnimationFrameProgress;
            if (progress >= blitzInitialFrame && progress < blitzFinalFrame)
            {
                // Written on every frame of the window; the facing decides the sign of the forward
                // speed.
                item.velocity2.x = subItem.IsFacingRight ? 131072 : -131072;
                controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
            }
        }

        private void loc_19734(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            EnemyController.CheckDistanceData data = default;
            // If there is no player, or the manhattan distance is above 30, the move ends with him
            // standing.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false) ||
                data.manhattanDistance_d0 > 30)
            {
                KickboxerFallFromSkyController_19972.ReturnToStanding_197DA(ref enemy);
                return;
            }

            bool targetIsNotGrabbable = false;
            game.ActOnItem(enemy.homingTargetId,
                (ref GameModel game, ref ItemModel item) =>
                {
                    // The target cannot be grabbed if it is not vulnerable, is already being
                    // grabbed or grabbing, or has a nonzero velocity3.y.
                    targetIsNotGrabbable =
                        !item.status1.HasFlag(ObjectStatus1.b7_Vulnerable) ||
                        item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed) ||
                        item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) ||
                        item.velocity3.y != 0;
                });

            if (targetIsNotGrabbable)
            {
                KickboxerFallFromSkyController_19972.ReturnToStanding_197DA(ref enemy);
                return;
            }

            // Copied into locals because ref locals cannot be captured by the lambda below.
            bool isFacingRight = subItem.IsFacingRight;

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, true);
            character.attackedCharacterId = enemy.homingTargetId;
            // The ids link the pair: he records the victim as the attacked character, the victim
            // records his objectIndex as its attacker, and each side's other id is set to -1.
            character.attackerCharacterId = -1;
            int objectIndex = subItem.objectIndex;
            game.ActOnCharacter(enemy.homingTargetId,
                (ref GameModel game, ref CharacterModel character) =>
                {
                    ref ItemModel item = ref character.itemModel;
                    ref SubItemModel subItem = ref item.subItemModel;

                    // The victim is turned to face him: hit-from-right is set when he faces left,
                    // and its facing becomes the opposite of his.
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b0_WasHitFromRight, !isFacingRight);
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, true);
                    character.attackerCharacterId = objectIndex;
                    character.attackedCharacterId = -1;
                    subItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                    subItem.objectMode = 12;
                    subItem.IsFacingRight = !isFacingRight;
                });

            // This gives 15 frames until the first knee strike if
            // KickboxerGrabKneeController_197F6 runs the grab; mode is cleared before CheckGrab
            // runs.
            enemy.modeTimer = 15;
            enemy.mode = 0;
            controller.CheckGrab(frameInfo, ref character);
        }
    }
}
