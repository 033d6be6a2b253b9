/*
 * Runs Max's aerial grab move one frame at a time. After the hit check, it first counts down the
 * landing recovery timer and then returns to standing once MoveEnded is set; otherwise gravity
 * acts on both vertical velocities. While airborne, pressing B can turn the grab into a throw or
 * an atomic drop, decided by comparing the low bit of both characters' next animation ids; any
 * other frame goes to UpdateVelocityX, which steers and drags the grabbed character along.
 * InitializeLanding sets MoveEnded, and on the atomic drop path a 10-frame timer, so later frames
 * reach standing through those first two checks.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Max Thunder's aerial grab throw and atomic drop move.
    /// </summary>
    public class MaxGrabJumpMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Character has just been hurt, exit early to let player recover.
            if (controller.CheckBeingHit(frameInfo, ref character) == true)
            {
                return;
            }

            // Character is recovering after landing.
            if (item.modeSpecificTimer-- > 0)
            {
                // Left or Right held during recovery shifts the input state right by 8 bits into
                // the hold buttons, which UpdateVelocityX reads once steering resumes.
                if ((player.inputState & (InputButtons.Left | InputButtons.Right)) != 0)
                {
                    player.previousHoldButtons1 = (HoldInputButtons)((int)player.inputState >> 8);
                }
                return;
            }

            // Move has ended, return to standing.
            if (item.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                // MoveEnded is cleared here so that the next use of this move starts in the
                // airborne phase instead of returning straight to standing.
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
                subItem.SetAnimation(AnimationId.i0_Standing);
                subItem.objectMode = ObjectMode.STAND;
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    // With improvements, the grabber can act again at once because both the
                    // post-move delay and the combo reset timer are zeroed.
                    player.extraDelayAfterMove = player.characterModel.comboResetTimer = 0;
                }
                return;
            }

            // Player has finished their move and is still in the air.
            // Activate gravity to let player fall down until hitting the ground.
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;
            // Landing needs both values to be non-negative, so a rising or still-offset character
            // keeps falling.
            if (item.velocity.y >= 0 && item.velocity3.y >= 0)
            {
                InitializeLanding(frameInfo, ref player, controller);
                return;
            }

            // With no vertical offset, or without B held, the frame only steers.
            if (!(item.velocity3.y != 0 && ((player.inputState & InputButtons.B) != 0)))
            {
                UpdateVelocityX(ref game, ref player);
                return;
            }

            // With improvements, B only acts when the next animation id is 6 or 7, because OR-ing
            // in the low bit must give 7; any other id resets attackSpamTimer and skips steering
            // for that frame.
            if (GameSessionConfiguration.data.hasImprovements && (subItem.nextAnimationId | 1) != 0x07)
            {
                player.attackSpamTimer = 0;
                return;
            }

            // Both ids are copied into plain ints because a ref local cannot be used inside a
            // lambda; d1 receives the grabbed character's next animation id.
            int tempAnimationId = subItem.nextAnimationId;
            int d1 = -1; // Temp.

            game.ActOnSubItem(character.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                d1 = subItem.nextAnimationId;
            });
            // If the low bits match (both ids even or both odd), the atomic drop is chosen;
            // otherwise a throw is chosen.
            if (((tempAnimationId ^ d1) & 1) == 0)
            {
                OnAtomicDrop(frameInfo, ref player, controller);
                return;
            }

            // The throw only starts while still rising (velocity.y < 0); once falling, the frame
            // steers instead.
            if (item.velocity.y < 0)
            {
                CharacterController.AddScore(frameInfo, ref character, 200);
                subItem.SetAnimation(AnimationId.i50_Throw);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);

                // The grabber's index is copied into a local so the lambda can record it as the
                // victim's attacker.
                int objectId = subItem.objectIndex; // Temp.
                game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
                {
                    FlagUtilities.SetFlag(ref character.itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
                    FlagUtilities.SetFlag(ref character.itemModel.status5, ObjectStatus5.b7_InitiateThrow, true);
                    if (GameSessionConfiguration.data.hasImprovements)
                    {
                        character.attackerCharacterId = objectId;
                    }
                });
                // Each throw that starts schedules the KuzushiKake achievement trigger.
                frameInfo.ScheduleTrigger(() => { return new AchievementTrigger(AchievementsService.Achievement.KuzushiKake); });
            }
            else
            {
                // A falling throw attempt keeps steering.
                UpdateVelocityX(ref game, ref player);
            }
        }

        /// <summary>
        /// Starts the atomic drop only once the jump is falling, the opposite condition from the
        /// throw. It scores 200, makes Max not vulnerable, and plays the dropped animation on the
        /// grabbed item. That item stays vulnerable only without improvements.
        /// </summary>
        private void OnAtomicDrop(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, CharacterController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (item.velocity.y < 0)
            {
                UpdateVelocityX(ref game, ref player);
                return;
            }
            CharacterController.AddScore(frameInfo, ref character, 200);

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            subItem.SetAnimation(AnimationId.i52_AtomicDrop);
            game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, !GameSessionConfiguration.data.hasImprovements);
                item.subItemModel.SetAnimation(AnimationId.i2E_BeingAtomicDropped);
            });
        }

        /// <summary>
        /// Steers the grabber horizontally from the stored hold buttons and moves the grabbed
        /// character to match. Unless the grabber is ducking, it runs the victim's world collision
        /// as a player or as an enemy.
        /// </summary>
        private void UpdateVelocityX(ref GameModel game, ref PlayerModel player)
        {
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            HoldInputButtons previousHoldButtons1 = player.previousHoldButtons1 & (HoldInputButtons.HoldLeft | HoldInputButtons.HoldRight);
            int vel1X = item.velocity.x;
            // Each frame, velocity.x moves 16384 toward the held direction. It is written back
            // only while it stays under 131072 in size: 114688 + 16384 = 131072 is not below the
            // cap, so 114688 is kept.
            if (previousHoldButtons1.HasFlag(HoldInputButtons.HoldRight))
            {
                vel1X += 16384;
                if (vel1X < 131072)
                {
                    item.velocity.x = vel1X;
                }
            }
            else if (previousHoldButtons1.HasFlag(HoldInputButtons.HoldLeft))
            {
                vel1X -= 16384;
                if (vel1X > -131072)
                {
                    item.velocity.x = vel1X;
                }
            }
            // vel1X, the speed computed above, is added to velocity2.x, and the grabbed character
            // copies velocity2.x below.
            item.velocity2.x += vel1X;
            // In DUCK mode the grabbed character is left where it is.
            if (subItem.objectMode == ObjectMode.DUCK)
            {
                return;
            }

            // These values are read into locals because the lambda below cannot capture the ref
            // variables.
            int vel3Y = item.velocity3.y;
            int vel2X = item.velocity2.x;
            LogicData logics = ContentPacksUtils.GetLogicData(subItem);
            bool isFacingRight = subItem.IsFacingRight;
            IntVector2Model position = item.position;
            bool isGrabbing = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);

            game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
            {
                ref ItemModel item = ref character.itemModel;
                // With improvements, a grabbing character with logic data places the victim at the
                // grabber's position instead of copying velocity. The X offset is backGrabOffset
                // shifted left 16 bits toward the facing side, and Y is raised by one.
                if (GameSessionConfiguration.data.hasImprovements & isGrabbing && logics != null)
                {
                    int backGrabOffset = logics.backGrabOffset << 16;
                    position.x += isFacingRight ? backGrabOffset : -backGrabOffset;
                    ++position.y;
                    item.position = position;
                }
                else
                {
                    item.velocity2.x = vel2X;
                    item.velocity2.y = 0;
                }
                // The victim's vertical offset follows the grabber's before its collision update
                // runs.
                item.velocity3.y = vel3Y;
                if (GameModel.IsPlayer(item.subItemModel.objectIndex))
                {
                    PlayerController.UpdatePosAndCheckWorldCollisions(ref game, ref character, out _, out _);
                }
                else
                {
                    EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref game, ref item, out _, out _, character.attackedCharacterId);
                }
                // hasJustTeleported is set after every drag, whether the victim was snapped into
                // place or moved by velocity.
                item.subItemModel.hasJustTeleported = true;
            });
        }

        /// <summary>
        /// Ends the jump on the ground by playing a sound, zeroing both vertical velocities on Max
        /// and the grabbed item, and setting MoveEnded. Only an atomic drop goes on to the 10-frame
        /// recovery, the ground bounce and the landing hit check.
        /// </summary>
        private void InitializeLanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, CharacterController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            int entityId = subItem.objectIndex;
            frameInfo.Schedule(() => 
            {
                return new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx, false);
            });

            item.velocity2.y = 0;
            item.velocity3.y = 0;
            game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                item.velocity2.y = 0;
                item.velocity3.y = 0;
            });
            // MoveEnded makes UpdateMove return to standing once modeSpecificTimer has run out.
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, true);

            // The lowest bit of the next animation id is cleared before comparing, so a landing
            // from a throw or from a plain grab cancels the grab here and skips the recovery and
            // effects.
            if ((subItem.nextAnimationId & ~1) != (int)AnimationId.i52_AtomicDrop)
            {
                CharacterController.CancelGrab(frameInfo, ref character, true);
                return;
            }

            // With improvements, the victim is released explicitly: the grab is cancelled, an
            // enemy's mode and modeTimer are zeroed, and the victim is made vulnerable and left
            // standing in the dropped animation.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                player.characterModel.comboResetTimer = player.extraDelayAfterMove = 0;
                CharacterController.CancelGrab(frameInfo, ref character, false);

                if (GameModel.IsEnemy(character.attackedCharacterId))
                {
                    game.ActOnEnemy(character.attackedCharacterId, (ref GameModel game, ref EnemyModel enemy) =>
                    {
                        enemy.mode = 0;
                        enemy.modeTimer = 0;
                    });
                }

                game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
                {
                    ref ItemModel item = ref character.itemModel;
                    ref SubItemModel subItem = ref item.subItemModel;

                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
                    item.velocity3.y = 0;
                    subItem.SetAnimation(AnimationId.i2E_BeingAtomicDropped);
                    subItem.objectMode = ObjectMode.STAND;
                });
            }

            // UpdateMove post-decrements this timer, so values 10 down to 1 pass its test, giving
            // 10 recovery frames before standing.
            item.modeSpecificTimer = 10;

            // Begin effects.
            CharacterController.ApplyGroundBounceEffect(frameInfo, entityId, 0.5f);
            controller.CheckHittingEntities(frameInfo, ref character, true, true, true);
        }
    }
}
