/*
 * Runs one frame of holding an opponent from behind, and picks the next move from the input. The
 * grab is cancelled first if there is no target or the target has lost its being-grabbed flag;
 * being hit ends the frame. In order of priority, a special move (A, or CheckSpecialMoves under
 * hasImprovements), a vault (C), a release by holding away and a throw (B) are then tested.
 * ActivateDefSpecial and InitVault set the animation, mode and velocities for their moves and
 * update the opponent through game.ActOnItem.
 */
using Fusion;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class GrabbingBackwardMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            bool isOpponentBeingGrabbed = false;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel characterModel = ref player.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;

            // -1 marks that there is no grabbed opponent.
            if (characterModel.attackedCharacterId == -1)
            {
                CharacterController.CancelGrab(frameInfo, ref characterModel, true);
                return;
            }

            // The grab is kept only while the opponent still carries b4_IsBeingGrabbed.
            game.ActOnItem(characterModel.attackedCharacterId, (ref GameModel game, ref ItemModel item) => isOpponentBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed));
            if (!isOpponentBeingGrabbed)
            {
                CharacterController.CancelGrab(frameInfo, ref characterModel, true);
                return;
            }

            if (controller.CheckBeingHit(frameInfo, ref characterModel))
            {
                return;
            }

            // With improvements, special moves go through the shared CheckSpecialMoves. Without
            // them, only A is checked, and only when health is above 8.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                if (controller.CheckSpecialMoves(frameInfo, ref player, ref itemModel, ref subItemModel, false, true))
                {
                    return;
                }
            }
            else if ((characterModel.health > 8) && player.inputState.HasFlag(InputButtons.A))
            {
                ActivateDefSpecial(ref game, ref player);
                return;
            }

            if (player.inputState.HasFlag(InputButtons.C))
            {
                InitVault(ref game, ref player);
                return;
            }

            // Holding away from the facing counts down modeSpecificTimer, and a frame without that
            // input resets it to 20; from 20, the twentieth straight frame of holding reaches 0
            // and releases the grab.
            if (player.inputState.HasFlag(subItemModel.IsFacingRight ? InputButtons.HoldLeft : InputButtons.HoldRight))
            {
                if (--itemModel.modeSpecificTimer == 0)
                {
                    CharacterController.CancelGrab(frameInfo, ref characterModel, true);
                    return;
                }
            }
            else
            {
                itemModel.modeSpecificTimer = 20;
            }

            // Only B goes on to the throw; without it the hold simply continues.
            if (!player.inputState.HasFlag(InputButtons.B))
            {
                return;
            }

            if (subItemModel.CodeId == 3)
            {
                // Added: mark Curly Brace's back grabs to use the static version so that there will be no frame delay
                characterModel.isStaticGrabAttack = true;

                // 24 << 16 = 1572864, applied in the facing direction, together with a velocity3.y
                // of -2621440 and the teleport flag, instead of the jump used by the other
                // characters.
                itemModel.velocity2.x += ((subItemModel.IsFacingRight ? 24 : -24)) << 16;
                itemModel.velocity3.y = -(16384 * 160);
                subItemModel.hasJustTeleported = true;
            }
            else
            {
                // The other characters jump with -196608, which at 16384 per frame turns downward
                // after 12 frames.
                itemModel.velocity.y = -(16384 * 12);
                FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
                FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing, false);
                // Copied because the lambda below cannot capture the ref local subItemModel.
                var objectId = subItemModel.objectIndex;
                game.ActOnCharacter(characterModel.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
                {
                    ref ItemModel itemModel = ref character.itemModel;
                    FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
                    // The throw is started on the opponent's side through b7_InitiateThrow, and
                    // the opponent is made invulnerable for it.
                    FlagUtilities.SetFlag(ref itemModel.status5, ObjectStatus5.b7_InitiateThrow, true);
                    if (GameSessionConfiguration.data.hasImprovements)
                    {
                        character.attackerCharacterId = objectId;
                    }
                });
                frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.KuzushiKake));
            }

            var soundId = -1;  // Cannot be declared in the inner scope because of the C# closure behaviors
            // A CodeId outside 0 to 3 leaves soundId at -1, which is then passed on as "-1".
            switch (subItemModel.CodeId)
            {
                case 0:
                    soundId = 21;
                    break;
                case 1:
                    soundId = 6;
                    break;
                case 2:
                    soundId = 39;
                    break;
                case 3:
                    soundId = 7;
                    break;
            }
            var entityId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, soundId.ToString(), AudioEffect.Channel.voice, false));
            // Both throw variants end here in BackGrabThrow, mode 32.
            subItemModel.SetAnimation(AnimationId.i32_BackGrabThrow);
            subItemModel.objectMode = 32;
        }

        /// <summary>
        /// Starts the defensive special straight from the back grab. It sets the animation and mode
        /// 36, gives the character an upward speed of -196608, drops its vulnerability and the
        /// grab, and clears the opponent's being-grabbed flag so the opponent is released.
        /// </summary>
        private void ActivateDefSpecial(ref GameModel game, ref PlayerModel player)
        {
            ref CharacterModel characterModel = ref player.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            subItemModel.SetAnimation(AnimationId.i46_DefSpecial);
            subItemModel.objectMode = 36;
            itemModel.velocity.y = -(16384 * 12);
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing, false);
            game.ActOnItem(characterModel.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            });
        }

        /// <summary>
        /// Starts a vault over the grabbed opponent and makes both characters invulnerable. CodeId
        /// 0 jumps in place: it stores the input bits above bit 8 in previousHoldButtons1, sets a
        /// 4-frame timer and an upward speed of -262144, and zeroes velocity.x. Other characters
        /// set velocity3.x to the gap to the opponent's x, set velocity3.y to -4194304 with the
        /// teleport flag, and switch the opponent to BeingFrontGrabbed.
        /// </summary>
        private void InitVault(ref GameModel game, ref PlayerModel player)
        {
            ref CharacterModel characterModel = ref player.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            subItemModel.SetAnimation(AnimationId.i6_GrabJump);
            subItemModel.objectMode = 34;
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
            game.ActOnItem(characterModel.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            });
            if (subItemModel.CodeId == 0)
            {
                player.previousHoldButtons1 = (HoldInputButtons)(((int)player.inputState) >> 8);
                itemModel.modeSpecificTimer = 4;
                itemModel.velocity.y = -(16384 * 16);
                itemModel.velocity.x = 0;
            }
            else
            {
                // A plain local so the lambda can hand back the opponent's x position, which is
                // then used as the horizontal gap.
                int opponentPositionX = 0;
                game.ActOnItem(characterModel.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    opponentPositionX = item.position.x;
                    item.subItemModel.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                });
                itemModel.velocity3.x = opponentPositionX - itemModel.position.x;
                itemModel.velocity3.y = -(16384 * 256);
                subItemModel.hasJustTeleported = true;
            }
        }
    }
}
