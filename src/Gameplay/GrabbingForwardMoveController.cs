
/*
 * Runs each frame of a held grab for the grabbing player and chooses between keeping the hold,
 * letting go, attacking, vaulting, special moves and throwing. UpdateMove first checks that the
 * opponent in attackedCharacterId still carries b4_IsBeingGrabbed, then reads the horizontal holds
 * and B. Both throw branches fall through to a shared tail that plays a voice per CodeId, drops
 * the grab flags and marks the opponent with b7_InitiateThrow. modeSpecificTimer carries a
 * countdown across frames while the facing direction is held. The private helpers set animations,
 * objectMode and velocities on the grabber, and change the opponent's flags through
 * game.ActOnItem.
 */
namespace Sor2NewEra.Gameplay
{
    public class GrabbingForwardMoveController : IPlayerMoveController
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
            // A value of -1 means no grab target is recorded, so the grab ends before any lookup
            // uses that id.
            if (character.attackedCharacterId == -1)
            {
                CharacterController.CancelGrab(frameInfo, ref character, true);
                return;
            }
            bool isOpponentBeingGrabbed = false;
            // The local function writes into the captured isOpponentBeingGrabbed, because
            // ActOnItem hands the opponent's item to the callback only by ref; if the callback
            // never runs, the flag stays false and the grab ends below.
            void action(ref GameModel game, ref ItemModel item)
            {
                isOpponentBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            }
            game.ActOnItem(character.attackedCharacterId, action);
            // The grab is dropped as soon as the opponent no longer carries b4_IsBeingGrabbed,
            // whatever cleared it.
            if (!isOpponentBeingGrabbed)
            {
                CharacterController.CancelGrab(frameInfo, ref character, true);
                return;
            }
            bool isBeingHit = controller.CheckBeingHit(frameInfo, ref character);
            // When CheckBeingHit reports a hit, no input is read this frame.
            if (isBeingHit)
            {
                return;
            }
            // This is the hold flag toward the side the grabber faces, and it is only consulted
            // when at least one horizontal hold is down.
            InputButtons direction = subItem.IsFacingRight ? InputButtons.HoldRight : InputButtons.HoldLeft;
            // With no horizontal hold, B alone attacks in place, and otherwise vault or special
            // moves are checked.
            if ((player.inputState & (InputButtons.HoldLeft | InputButtons.HoldRight)) == 0)
            {
                if (!player.inputState.HasFlag(InputButtons.B))
                {
                    CheckVaultAndSpecialMoves(frameInfo, ref player, controller);
                    return;
                }
                else
                {
                    // CodeId 2 is the only id that turns neutral B into a throw: it sets
                    // StaticGrabAttack with velocity.y -196608 (-3 << 16) and falls through to the
                    // throw tail.
                    if (subItem.CodeId != 2)
                    {
                        CheckAllButBlazeGrabAttack(ref game, ref character);
                        return;
                    }
                    else
                    {
                        subItem.SetAnimation(AnimationId.i4E_StaticGrabAttack);
                        item.velocity.y = -196608;
                    }
                }
            }
            else
            {
                // Only the direction away from the facing side is held here, because with both
                // held the facing hold passes the check. The countdown is refilled to 20, and B
                // gives a forward grab attack instead of a throw.
                if (!player.inputState.HasFlag(direction))
                {
                    item.modeSpecificTimer = 20;
                    if (!player.inputState.HasFlag(InputButtons.B))
                    {
                        CheckVaultAndSpecialMoves(frameInfo, ref player, controller);
                    }
                    else
                    {
                        SetGrabForwardAttack(ref character);
                    }
                    return;
                }
                else
                {
                    // Holding toward the facing side counts modeSpecificTimer down every frame,
                    // with or without B. Starting from the 20 set above, the 20th such frame
                    // reaches zero and releases the grab, so a throw must start within the first
                    // 19.
                    if (--item.modeSpecificTimer == 0)
                    {
                        CharacterController.CancelGrab(frameInfo, ref character, true);
                        return;
                    }
                    else
                    if (!player.inputState.HasFlag(InputButtons.B))
                    {
                        CheckVaultAndSpecialMoves(frameInfo, ref player, controller);
                        return;
                    }
                    else
                    if (subItem.CodeId == 3)
                    {
                        // CodeId 3 with B plays voice "43" and does a static grab attack instead
                        // of the front throw the other ids get. The index is copied to a plain
                        // local because a lambda cannot capture the ref local subItem.
                        int subItementityId = subItem.objectIndex;
                        frameInfo.Schedule(() => { return new AudioEffect(subItementityId, ContentPacks.OriginalPackHash, "43", AudioEffect.Channel.voice, false); });
                        SetGrabStaticAttack(ref character);
                        return;
                    }
                    else
                    {
                        subItem.SetAnimation(AnimationId.i30_FrontGrabThrow);
                    }
                }
            }
            // The throw tail is reached from the CodeId 2 neutral-B branch and the front-throw
            // branch. Ids 0 to 3 pick a voice, and any other CodeId schedules "-1".
            string soundId = "-1";
            switch (subItem.CodeId)
            {
                case 0:
                    soundId = "21";
                    break;
                case 1:
                    soundId = "6";
                    break;
                case 2:
                    soundId = "39";
                    break;
                case 3:
                    soundId = "7";
                    break;
            }
            int entityId = subItem.objectIndex;
            frameInfo.Schedule(
                () => { return new AudioEffect(entityId, ContentPacks.OriginalPackHash, soundId, AudioEffect.Channel.voice, false); });
            subItem.objectMode = 30;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
            int objectId = subItem.objectIndex;
            // Inside this lambda, game and character name the opponent, which is why objectId is
            // copied first. KnockOutMoveController treats a landing with b7_InitiateThrow as a
            // throw landing and uses attackerCharacterId to decide whether player-on-player damage
            // is halved. Without hasImprovements the attacker id is not written here.
            game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
            {
                ref var otherItem = ref character.itemModel;
                otherItem.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                otherItem.status5.SetFlag(ObjectStatus5.b7_InitiateThrow, true);
                if (GameSessionConfiguration.data.hasImprovements)
                {
                    character.attackerCharacterId = objectId;
                }
            });
            // The achievement trigger is scheduled on every throw that reaches this tail.
            frameInfo.ScheduleTrigger(() =>
            {
                return new AchievementTrigger(AchievementsService.Achievement.KuzushiKake);
            });
        }

        /// <summary>
        /// Tried whenever B is not pressed during the grab. C vaults first, and with
        /// hasImprovements the shared special-move check replaces the built-in specials. Otherwise
        /// A starts a special only when health is above 8, so 9 passes and 8 does not. If none of
        /// these applies, the grab simply continues.
        /// </summary>
        private void CheckVaultAndSpecialMoves(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref player.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            if (player.inputState.HasFlag(InputButtons.C))
            {
                InitVault(ref game, ref player);
            }
            else
            if (GameSessionConfiguration.data.hasImprovements)
            {
                controller.CheckSpecialMoves(frameInfo, ref player, ref item, ref subItem, false, true);
            }
            else
            if (character.health > 8 && player.inputState.HasFlag(InputButtons.A))
            {
                // The raw left or right hold, not the facing side, sets nextAnimationId to 0 or 1
                // before the offensive special animation is set below.
                if (player.inputState.HasFlag(InputButtons.HoldLeft))
                {
                    subItem.nextAnimationId = 0;
                }
                else
                if (player.inputState.HasFlag(InputButtons.HoldRight))
                {
                    subItem.nextAnimationId = 1;
                }
                else
                {
                    // With no direction held, the defensive special releases the opponent at once
                    // and returns, skipping the offensive special code below.
                    subItem.SetAnimation(AnimationId.i46_DefSpecial);
                    subItem.objectMode = 36;
                    item.velocity.y = -196608;
                    item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                    item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
                    game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
                    {
                        item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
                    });
                    return;
                }
                subItem.SetAnimation(AnimationId.i4A_OffSpecial);
                subItem.objectMode = 40;
                // Vertical speed of the offensive special depends on CodeId: -262144 for 1,
                // -524288 for 3 and 0 for the rest. Unlike the defensive branch, b7_Vulnerable is
                // left as it is.
                switch (subItem.CodeId)
                {
                    case 1:
                        item.velocity.y = -262144;
                        break;
                    case 3:
                        item.velocity.y = -524288;
                        break;
                    default:
                        item.velocity.y = 0;
                        break;
                }
                item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
                game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
                });
            }
        }

        /// <summary>
        /// Starts the grab vault in objectMode 34 with b7_Vulnerable cleared on both fighters.
        /// </summary>
        private void InitVault(ref GameModel game, ref PlayerModel player)
        {
            ref var character = ref player.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            subItem.SetAnimation(AnimationId.i6_GrabJump);
            subItem.objectMode = 34;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            });
            // CodeId 0 makes a real jump. The holds are shifted right by 8 from inputState into
            // previousHoldButtons1, as JumpMoveController also does, and a 4-frame
            // modeSpecificTimer is set.
            if (subItem.CodeId == 0)
            {
                player.previousHoldButtons1 = (HoldInputButtons)((int)player.inputState >> 8);
                item.modeSpecificTimer = 4;
                item.velocity.y = -262144;
                item.velocity.x = 0;
                bool isPlayerFacingRight = subItem.IsFacingRight;
                // Facing right pushes the opponent by -(8 << 16) = -524288, and facing left by
                // +524288.
                game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    // they apply a 1 frame long velocity of their own to this item, this is to compensate
                    item.velocity2.x += (isPlayerFacingRight ? -(1 << 3) : (1 << 3)) << 16;
                });
            }
            else
            {
                // Other ids set velocity3.x to the current gap to the opponent, so an opponent at
                // 5000 and a grabber at 4200 give 800. A fixed vertical term of -64 * 65536 is
                // used, and hasJustTeleported is set.
                int opponentPositionX = 0;
                game.ActOnItem(character.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
                {
                    // obtain this at the current moment, because they apply some velocity from item to the opponent,
                    // but we would like to make the target position reachable
                    opponentPositionX = item.position.x;
                });
                item.velocity3.x = opponentPositionX - item.position.x;
                item.velocity3.y = -64 * 65536;
                subItem.hasJustTeleported = true;
            }
        }

        /// <summary>
        /// Neutral B during a grab for every CodeId except 2. Id 0 gets the static grab attack in
        /// objectMode 42 with isStaticGrabAttack set, id 3 gets the forward grab attack, and 1 or
        /// any other id gets SetGrabStaticAttack.
        /// </summary>
        private void CheckAllButBlazeGrabAttack(ref GameModel game, ref CharacterModel character)
        {
            ref var subItem = ref character.itemModel.subItemModel;
            if (subItem.CodeId == 0)
            {
                subItem.SetAnimation(AnimationId.i4E_StaticGrabAttack);
                subItem.objectMode = 42;
                character.isStaticGrabAttack = true;
            }
            else
            if (subItem.CodeId == 3)
            {
                SetGrabForwardAttack(ref character);
            }
            else
            {
                SetGrabStaticAttack(ref character);
            }
        }

        /// <summary>
        /// Picks GrabComboEnd once grabComboCount is 4 or more, so counts 0 to 3 still give
        /// GrabAttack. Both choices use objectMode 22.
        /// </summary>
        private void SetGrabForwardAttack(ref CharacterModel character)
        {
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            AnimationId nextAnimationId = AnimationId.i42_GrabAttack;
            if (item.grabComboCount >= 4)
            {
                nextAnimationId = AnimationId.i44_GrabComboEnd;
            }
            subItem.SetAnimation(nextAnimationId);
            subItem.objectMode = 22;
        }

        /// <summary>
        /// Forcing grabComboCount to 4 makes any later SetGrabForwardAttack pick GrabComboEnd
        /// unless something lowers the count first.
        /// </summary>
        private void SetGrabStaticAttack(ref CharacterModel character)
        {
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            item.grabComboCount = 4;
            subItem.SetAnimation(AnimationId.i4E_StaticGrabAttack);
            subItem.objectMode = 22;
        }
    }
}
