
/*
 * Runs each frame of a knocked-down or thrown character. It applies the knock-back arc and detects
 * the ground; the first landing applies any throw damage, sets the lying animation and
 * b2_MoveEnded, and from then on each frame goes to controller.OnKnockoutMoveEnded. Once
 * b3_IsLyingOnTheFloor is set, another path waits for the current animation and returns to
 * standing with invincibilityTimer at 60. Throws are recognised by b7_InitiateThrow, which
 * GrabbingForwardMoveController sets on the victim. An upright-landing input can turn a throw into
 * a plain landing.
 */
namespace Sor2NewEra.Gameplay
{
    public class KnockOutMoveController : IPlayerMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player,
            PlayerController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref player.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            // velocity3.x is cleared first on every frame, including hit-pause frames.
            item.velocity3.x = 0;
            if (item.hitPauseTimer != 0)
            {
                --item.hitPauseTimer;
                return;
            }
            if (item.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                controller.OnKnockoutMoveEnded(ref game, ref character);
                return;
            }
            if (item.status5.HasFlag(ObjectStatus5.b3_IsLyingOnTheFloor))
            {
                if (subItem.IsAnimationOver())
                {
                    ReturnToStanding(ref game, ref player);
                }
                return;
            }
            // knockedAndThrownVelocityX is shifted left by 16 and pushed away from the facing
            // side. For example, 4 while facing right adds -262144 to velocity2.x.
            int currentSpeed = character.knockedAndThrownVelocityX;
            // this applies horizontal velocity (until knocked character lays down on the ground)
            item.velocity2.x += (subItem.IsFacingRight ? -currentSpeed : currentSpeed) << 16;
            item.velocity3.y += item.velocity.y;
            item.velocity.y += (1 << 14);
            // The landing test matches JumpMoveController: falling, with velocity3.y at 0 or more.
            if (item.velocity.y >= 0 && item.velocity3.y >= 0)
            {
                item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
                // The throw mark is consumed here, so only the first landing after a throw counts
                // as a throw landing.
                bool isTrowAction = item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow);
                item.status5.SetFlag(ObjectStatus5.b7_InitiateThrow, false);
                int entityId = subItem.objectIndex;
                if (isTrowAction)
                {
                    bool canLandSafely = item.status5.HasFlag(ObjectStatus5.b6_CanLandSafely);
                    item.status5.SetFlag(ObjectStatus5.b6_CanLandSafely, false);
                    // This landing needs b6_CanLandSafely plus both HoldUp and HoldC on the
                    // landing frame. It skips bounce, damage and the lying animation.
                    if (canLandSafely &&
                       (player.inputState.HasFlag(InputButtons.HoldUp) && player.inputState.HasFlag(InputButtons.HoldC)))
                    {
                        ReturnToStanding(ref game, ref player);
                        if (GameSessionConfiguration.data.hasImprovements)
                        {
                            // With hasImprovements, the character goes to objectMode 24 and takes
                            // the jump landing path, which sets b2_MoveEnded and plays the landing
                            // sound.
                            subItem.objectMode = 24;
                            JumpMoveController.InitializeLanding(frameInfo, ref player, ref item, ref subItem);
                        }
                        else
                        {
                            frameInfo.Schedule(() => { return new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx, true); });
                        }
                        return;
                    }
                    controller.CheckGroundBounceEffect_EADE(frameInfo, ref character, true);
                    int damage = character.damageTaken;
                    bool isAttackerAPlayer = false;
                    // An attackerCharacterId of -1 leaves isAttackerAPlayer false, so the damage
                    // is not halved.
                    if (character.attackerCharacterId != -1)
                    {
                        game.ActOnSubItem(character.attackerCharacterId, (ref GameModel game, ref SubItemModel otherSubItem) =>
                        {
                            isAttackerAPlayer = GameModel.IsPlayer(otherSubItem.objectIndex);
                        });
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning("Attacker is not known when knocking down");
                    }
                    // Player-on-player throws halve damage by shifting, so 15 becomes 7.
                    if (isAttackerAPlayer && GameModel.IsPlayer(subItem.objectIndex))
                    {
                        damage >>= 1;
                    }
                    character.health -= damage;
                    // Health at or below 0 wipes status1 and sets objectMode 6 before the visual
                    // health is updated.
                    if (character.health <= 0)
                    {
                        item.status1 = default;
                        subItem.objectMode = 6;
                    }
                    CharacterController.UpdateVisualHealth(frameInfo, in character, -1, true, false);
                }
                subItem.SetAnimation(AnimationId.i16_LyingDown);
                item.status1.SetFlag(ObjectStatus1.b3_IsAttacking, true);
                frameInfo.Schedule(() => { return new GroundDustEffect(entityId); });
                // reduce velocity to 1/2
                character.knockedAndThrownVelocityX >>= 1;
                // The halved speed and the velocities set here are left for OnKnockoutMoveEnded,
                // because b2_MoveEnded sends every later frame there.
                item.status5.SetFlag(ObjectStatus5.b2_MoveEnded, true);
                item.velocity2.y = 0;
                item.velocity3.y = -1;
                item.velocity.y = -7 * 16384;
            }
            else
            if (item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
            {
                // While still airborne, a thrown character checks for knocking other characters on
                // each frame.
                controller.CheckThrownKnockingOtherCharacters(frameInfo, ref character);
            }
        }

        /// <summary>
        /// Shared by the get-up and upright-landing paths. It restores b7_Vulnerable, which throws
        /// clear, starts invincibilityTimer at 60 and zeroes thrownHitCount.
        /// </summary>
        private void ReturnToStanding(ref GameModel game, ref PlayerModel player)
        {
            ref var character = ref player.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            item.status5.SetFlag(ObjectStatus5.b2_MoveEnded, false);
            item.status5.SetFlag(ObjectStatus5.b3_IsLyingOnTheFloor, false);
            item.velocity3.y = 0;
            item.invincibilityTimer = 60;
            StandingMoveController.TryClearPauseTimerFix(ref item);
            StandingMoveController.ClearComboIfHasInprovements(ref player);
            character.thrownHitCount = 0;
            if (GameSessionConfiguration.data.hasImprovements)
            {
                character.comboResetTimer = 0;
            }
        }
    }
}
