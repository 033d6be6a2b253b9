
/*
 * Drives a player's normal jump frame by frame through take-off, arc, an optional jump attack and
 * landing. b2_MoveEnded switches UpdateMove from the arc to waiting out the landing animation, and
 * b1_IsJumpAttacking allows a single attack per jump. The horizontal direction saved in
 * previousHoldButtons1 during take-off is reused for air control and for the nextAnimationId
 * offset of directional attacks and their landings. InitializeLanding and GetJumpAttackSound are
 * public statics, and KnockOutMoveController also calls InitializeLanding.
 */
namespace Sor2NewEra.Gameplay
{
    public class JumpMoveController : IPlayerMoveController
    {
        /// <summary>
        /// Four take-off frames (modeSpecificTimer) in which a direction press still picks the
        /// jump direction, then the arc with air control and one jump attack on B; after the
        /// landing (MoveEnded) the landing animation plays out before standing.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            if (controller.CheckBeingHit(frameInfo, ref character))
            {
                return;
            }
            // Hit pause freezes the jump, so no gravity, air control or attack runs while it
            // counts down.
            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }
            if (item.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                if (subItem.IsAnimationOver())
                {
                    ReturnToStanding(frameInfo, ref player, ref item, ref subItem, controller);
                }
                return;
            }
            if (item.modeSpecificTimer > 0)
            {
                item.modeSpecificTimer--;
                // Left and Right here are presses, not holds. A press during take-off saves the
                // current holds for later air control and animation offsets.
                if ((player.inputState & (InputButtons.Left | InputButtons.Right)) != 0)
                {
                    player.previousHoldButtons1 = (HoldInputButtons)((int)player.inputState >> 8);
                }
                return;
            }
            // The height offset velocity3.y integrates velocity.y, then gravity adds 16384.
            // Starting from velocity3.y 0 and velocity.y -262144, the sums run -16 to 16 in units
            // of 16384, so the landing test first passes on the 33rd arc frame.
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;
            // Both conditions are needed, since falling alone is already true just after the apex;
            // velocity3.y must also be back to 0 or more.
            if (item.velocity.y >= 0 && item.velocity3.y >= 0)
            {
                InitializeLanding(frameInfo, ref player, ref item, ref subItem);
                return;
            }
            // Air control as in the grab jump: 16384 more per frame toward the held direction,
            // kept below 2 pixels per frame.
            HoldInputButtons leftOrRight = player.previousHoldButtons1 & (HoldInputButtons.HoldLeft | HoldInputButtons.HoldRight);
            // HoldRight is tested first, so with both held only the right push applies. The speed
            // tops out at 114688, because one more step would reach 131072.
            if (leftOrRight.HasFlag(HoldInputButtons.HoldRight) && item.velocity.x + 16384 < 131072)
            {
                item.velocity.x += 16384;
            }
            else if (leftOrRight.HasFlag(HoldInputButtons.HoldLeft) && item.velocity.x - 16384 > -131072)
            {
                item.velocity.x -= 16384;
            }
            // velocity2.x takes the horizontal speed on every arc frame, whether attacking or not.
            item.velocity2.x += item.velocity.x;
            // The frame that starts the attack returns before the hit check, so hits are tested
            // from the next frame on. Once the flag is set, B is ignored until landing clears it.
            if (!item.status5.HasFlag(ObjectStatus5.b1_IsJumpAttacking))
            {
                if (player.inputState.HasFlag(InputButtons.B))
                {
                    InitializeJumpAttack(frameInfo, ref player, ref item, ref subItem, leftOrRight);
                }
                return;
            }
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, true, true);
        }

        /// <summary>
        /// Runs only after the landing animation. With hasImprovements, the next move can start on
        /// this same frame through specials or a grab toward a held direction.
        /// </summary>
        private void ReturnToStanding(
            IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player,
            ref ItemModel item,
            ref SubItemModel subItem,
            PlayerController controller)
        {
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            item.status5.SetFlag(ObjectStatus5.b2_MoveEnded, false);
            if (GameSessionConfiguration.data.hasImprovements)
            {
                player.characterModel.comboResetTimer = player.extraDelayAfterMove = 0;
                if (controller.CheckSpecialMoves(frameInfo, ref player, ref item, ref subItem, false, true))
                {
                    return;
                }
                if (player.inputState.HasFlag(InputButtons.HoldRight) || player.inputState.HasFlag(InputButtons.HoldLeft))
                {
                    bool wereAlreadyFacingRight = subItem.IsFacingRight;
                    subItem.IsFacingRight = player.inputState.HasFlag(InputButtons.HoldRight);
                    // this will change the flip if grab is possible, otherwise previous flip will be restored
                    if (controller == null || !controller.CheckGrabWhileMoving(frameInfo, ref player))
                    {
                        subItem.IsFacingRight = wereAlreadyFacingRight;
                    }
                }
            }
        }

        public static void InitializeLanding(
            IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player,
            ref ItemModel item,
            ref SubItemModel subItem)
        {
            // Setting b2_MoveEnded makes later UpdateMove frames wait for this animation instead
            // of running the arc.
            item.status5.SetFlag(ObjectStatus5.b2_MoveEnded, true);
            subItem.SetAnimation(AnimationId.i1E_LandFromJump);
            int entityId = subItem.objectIndex;
            // for Kage Bunshin we don't want to create duplicate sound effects
            if (!GameSessionConfiguration.data.hasNinpoKageBunshin || entityId == 0)
            {
                frameInfo.Schedule(() => { return new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx, true); });
            }
            item.velocity2.y = 0;
            item.velocity3.y = 0;
            // Landing after a directional jump attack, but not after a down attack, adds the same
            // +2 to nextAnimationId that InitializeJumpAttack applied for a direction.
            if (!item.status5.HasFlag(ObjectStatus5.b1_IsJumpAttacking))
            {
                return;
            }
            item.status5.SetFlag(ObjectStatus5.b1_IsJumpAttacking, false);
            if (item.status5.HasFlag(ObjectStatus5.b5_IsJumpDownAttack))
            {
                item.status5.SetFlag(ObjectStatus5.b5_IsJumpDownAttack, false);
                return;
            }
            if ((player.previousHoldButtons1 & (HoldInputButtons.HoldLeft | HoldInputButtons.HoldRight)) != 0)
            {
                subItem.nextAnimationId += 2;
            }
        }

        /// <summary>
        /// Maps ids 0 to 3 to voice numbers, and any other id returns "-1".
        /// </summary>
        public static string GetJumpAttackSound(int characterId)
        {
            int soundId = -1;
            switch (characterId)
            {
                case 0:
                    soundId = 40;
                    break;
                case 1:
                    soundId = 6;
                    break;
                case 2:
                    soundId = 36;
                    break;
                case 3:
                    soundId = 7;  
                    break;
            }
            return soundId.ToString();
        }

        /// <summary>
        /// leftOrRight comes from previousHoldButtons1 rather than the current input. HoldDown at
        /// the press replaces the animation with the down attack and marks it, so the landing skips
        /// the directional offset.
        /// </summary>
        private void InitializeJumpAttack(IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, HoldInputButtons leftOrRight)
        {
            item.status5.SetFlag(ObjectStatus5.b1_IsJumpAttacking, true);
            subItem.SetAnimation(AnimationId.i34_StaticJumpAttack);
            int entityId = subItem.objectIndex;
            // The character id is copied so the scheduled lambda, which cannot use the ref local
            // subItem, can call GetJumpAttackSound.
            int characterId = subItem.entityType;
            frameInfo.Schedule(() =>
            {
                return new AudioEffect(entityId, ContentPacks.OriginalPackHash, GetJumpAttackSound(characterId), AudioEffect.Channel.voice, false);
            });
            if (leftOrRight != 0)
            {
                subItem.nextAnimationId += 2;
            }
            if (player.inputState.HasFlag(InputButtons.HoldDown))
            {
                subItem.SetAnimation(AnimationId.i38_JumpDownAttack);
                item.status5.SetFlag(ObjectStatus5.b5_IsJumpDownAttack, true);
            }
        }
    }
}
