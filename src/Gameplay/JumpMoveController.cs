using Items;
using SubItems;

namespace Sor2NewEra.Gameplay
{
    public class JumpMoveController : IPlayerMoveController
    {
        /// <summary>
        /// Clears move state and, in improved sessions, allows specials or a grab to start on the
        /// same frame.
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
                    // Facing is set from input before the grab check so the check can use the new
                    // direction.
                    subItem.IsFacingRight = player.inputState.HasFlag(InputButtons.HoldRight);
                    // this will change the flip if grab is possible, otherwise previous flip will be restored
                    if (controller == null || !controller.CheckGrabWhileMoving(frameInfo, ref player))
                    {
                        subItem.IsFacingRight = wereAlreadyFacingRight;
                    }
                }
            }
        }

        /// <summary>
        /// Shared landing setup; also used by the knockout controller for safe throw landings.
        /// </summary>
        public static void InitializeLanding(
            IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player,
            ref ItemModel item,
            ref SubItemModel subItem)
        {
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
            // Only jump attacks need extra cleanup; a plain landing ends here.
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
            // A direction held at jump time moves the landing to the moving variant, 2 animation
            // ids later.
            if ((player.previousHoldButtons1 & (HoldInputButtons.HoldLeft | HoldInputButtons.HoldRight)) != 0)
            {
                subItem.nextAnimationId += 2;
            }
        }

        /// <summary>
        /// Maps a character code to its jump attack voice id; unknown codes give "-1".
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

        private void InitializeJumpAttack(IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, HoldInputButtons leftOrRight)
        {
            item.status5.SetFlag(ObjectStatus5.b1_IsJumpAttacking, true);
            subItem.SetAnimation(AnimationId.i34_StaticJumpAttack);
            int entityId = subItem.objectIndex;
            int characterId = subItem.entityType;
            frameInfo.Schedule(() =>
            {
                return new AudioEffect(entityId, ContentPacks.OriginalPackHash, GetJumpAttackSound(characterId), AudioEffect.Channel.voice, false);
            });
            // Any held horizontal direction selects the moving jump attack variant, 2 animation
            // ids later.
            if (leftOrRight != 0)
            {
                subItem.nextAnimationId += 2;
            }
            // Holding down overrides the chosen animation with the down attack, which lands
            // without the moving variant.
            if (player.inputState.HasFlag(InputButtons.HoldDown))
            {
                subItem.SetAnimation(AnimationId.i38_JumpDownAttack);
                item.status5.SetFlag(ObjectStatus5.b5_IsJumpDownAttack, true);
            }
        }
    }
}
