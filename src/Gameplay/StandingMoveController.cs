/*
 * Decides what a standing fighter does this frame. UpdateMove first lets hits and grabs take over,
 * then ticks the combo and post-move delay timers and sets the standing animation. It then reads
 * input to start, in this priority, a weapon throw or drop, a classic back attack, a move found by
 * CheckPlayerMoves, a buffered back dash, or walking. The Initialize methods only switch animation
 * and objectMode and set the timers, velocities, flags and sounds a move starts with. Under
 * hasNinpoKageBunshin every entity reads player 0's input, and walk and run speeds grow by half.
 */
namespace Sor2NewEra.Gameplay;

public partial class StandingMoveController : IPlayerMoveController
{
    /// <summary>
    /// Smooth controls let a fighter walk only once comboResetTimer plus extraDelayAfterMove is at
    /// or below this many frames.
    /// </summary>
    private const int MinStiffnessFrames = 12;

    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
    {
        ref var game = ref frameInfo.EditableGameState;
        ref var chara = ref player.characterModel;
        ref var item = ref chara.itemModel;
        ref var subItem = ref item.subItemModel;

        // Under hasNinpoKageBunshin every entity reads player 0's input; otherwise the entity's
        // objectIndex is used as its player index.
        var playerIndex = GameSessionConfiguration.data.hasNinpoKageBunshin ? 0 : subItem.objectIndex;

        // A null controller skips each check that needs one, so the fighter can still stand, jump,
        // punch and walk from inputState alone.
        if (controller != null && controller.CheckHitsAndGrabs(frameInfo, ref chara))
        {
            return;
        }

        // The combo count lasts only while comboResetTimer is above zero. The first standing frame
        // that finds it at zero clears the count. Attacks set the timer back to 16.
        if (chara.comboResetTimer > 0)
        {
            chara.comboResetTimer--;
        }
        else
        {
            chara.comboCount = 0;
        }

        // Without improvements this delay is never counted down here, so it keeps blocking smooth
        // walking through SmoothCheckIfCanWalk.
        if (GameSessionConfiguration.data.hasImprovements && player.extraDelayAfterMove > 0)
        {
            player.extraDelayAfterMove--;
        }

        // The standing animation is set every frame before a move is chosen. Any move started
        // below overrides it with its own SetAnimation call.
        subItem.SetAnimation(AnimationId.i0_Standing);

        // This is true for every entity except index 0 under hasNinpoKageBunshin. Those entities
        // never get weaponThrowInput.
        var isStocksEnabled = GameSessionConfiguration.data.hasNinpoKageBunshin && subItem.objectIndex != 0;
        var advancedControls = GameSessionConfiguration.UseAdvancedControls(playerIndex);

        // The mask keeps the 0x3030 bits. A result above 0x3000, for example 0x3010, means a
        // weapon throw when armed or, in classic controls, a back attack. 0x3000 alone does
        // neither.
        var isPressingMoveButtonInput = (int)player.inputState & 0x3030;
        var backDashBuffered = false;
        var weaponThrowInput = false;
        // Advanced controls use only fresh presses of X and Y, and only in game outside slow
        // motion. X buffers a back dash, and Y asks for a weapon throw or pickup. Classic controls
        // treat a held B as that request instead.
        if (advancedControls && game.sceneState == SceneState.InGame && !game.IsInSlowMotion)
        {
            if (frameInfo.PlayersInputs[playerIndex] != null)
            {
                backDashBuffered = frameInfo.PlayersInputs[playerIndex].x.GotPressed();

                weaponThrowInput = !isStocksEnabled && frameInfo.PlayersInputs[playerIndex].y.GotPressed();
            }
        }
        else if (!isStocksEnabled)
        {
            weaponThrowInput = player.inputState.HasFlag(InputButtons.B);
        }

        // In classic controls weaponThrowInput equals B held, so hasNewButtonInput and the
        // pickup/drop branch can be true only with advanced controls. A classic armed fighter
        // throws only through the masked input.
        if (item.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
        {
            var isWeaponThrown = isPressingMoveButtonInput > 0x3000;

            var hasNewButtonInput = weaponThrowInput &&
                !player.inputState.HasFlag(InputButtons.B) &&
                (player.inputState.HasFlag(InputButtons.HoldLeft) || player.inputState.HasFlag(InputButtons.HoldRight));

            // Either trigger throws immediately and ends the frame's processing, before any back
            // attack, jump or attack is considered.
            if (isWeaponThrown || hasNewButtonInput)
            {
                InitializeWeaponThrow(frameInfo, ref subItem);
                return;
            }
            else if (weaponThrowInput && !player.inputState.HasFlag(InputButtons.B))
            {
                // A Y press with no direction picks up an item in reach if there is one, otherwise
                // drops the held weapon. Either way no other move starts this frame.
                if (controller != null && controller.CheckPickUpItem(frameInfo, ref player.characterModel))
                {
                    InitializePickUpItem(ref item, ref subItem);
                }
                else
                {
                    CharacterController.DisposeWeapon(ref game, ref chara);
                }
                return;
            }
        }

        // An armed classic fighter with this input has already thrown above, so this back attack
        // starts only when unarmed. Unlike the throw, it also requires InGame and no slow motion.
        if (!advancedControls && isPressingMoveButtonInput > 0x3000 &&
                game.sceneState == SceneState.InGame && !game.IsInSlowMotion)
        {
            InitializeBackAttack(ref player, ref item, ref subItem);
            return;
        }

        // weaponThrowInput doubles as the pickup request, so in classic controls pressing B near
        // an item picks it up rather than attacking.
        var (playerMoveSuccess, didRun) = CheckPlayerMoves(frameInfo, ref player, ref item, ref subItem, controller, weaponThrowInput);

        if (playerMoveSuccess)
        {
            // Stop here if a player move was successfully found and executed.
            return;
        }

        // The buffered X press becomes a back attack only when no other move started, so hold-B
        // attacks, jumps, attacks, pickups and specials all win over it.
        if (backDashBuffered)
        {
            InitializeBackAttack(ref player, ref item, ref subItem);
            return;
        }

        // A Skater run has already pushed the fighter this frame, so walk speed is not added on
        // top.
        if (!didRun)
        {
            CheckWalking(frameInfo, ref player, ref item, ref subItem, controller);
        }
    }

    /// <summary>
    /// Tries moves in priority order and returns whether one started and whether a Skater run was
    /// processed. The order is a hold-B attack, jump on C, blitz or run while the
    /// double-forward-tap flag is set, B attacks, a pickup without B, and finally the controller's
    /// special moves.
    /// </summary>
    private (bool, bool) CheckPlayerMoves(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem,
        PlayerController controller, bool pickUpInputPressed)
    {
        ref var game = ref frameInfo.EditableGameState;

        var smoothControls = GameSessionConfiguration.UseSmoothControls;

        // Smooth controls turn the fighter toward a held side at once, except while C is held or a
        // double-forward-tap run is active. Each turn also calls SetFirstTapForDoubleTap with
        // true.
        if (smoothControls && !player.inputState.HasFlag(InputButtons.C) && !item.status5.HasFlag(ObjectStatus5.b4_DoubleForwardTap))
        {
            var faceRight = player.inputState.HasFlag(InputButtons.HoldRight);
            if (faceRight && !subItem.IsFacingRight || player.inputState.HasFlag(InputButtons.HoldLeft) && subItem.IsFacingRight)
            {
                subItem.IsFacingRight = faceRight;
                PlayerController.SetFirstTapForDoubleTap(ref player, true);
            }
        }

        // The hold-B attack may start in game, in slow motion, or during an exit transition only
        // when the scene exits by breaking the truck door.
        if (player.holdBAttackReady &&
            (game.sceneState == SceneState.InGame || game.IsInSlowMotion || game.sceneState == SceneState.ExitSceneTransition &&
            ContentPacks.GetScene(game).SceneExitCodeId == SceneExitController.SceneExitType.BreakTruckDoor))
        {
            InitializeHoldBAttack(frameInfo, ref subItem);
            return (true, false);
        }

        if (player.inputState.HasFlag(InputButtons.C))
        {
            // Jump

            InitializeJump(frameInfo, ref player, ref item, ref subItem);
            return (true, false);
        }

        var didRun = false;
        if (item.status5.HasFlag(ObjectStatus5.b4_DoubleForwardTap))
        {
            // Run-ability and running mechanics

            if (player.inputState.HasFlag(InputButtons.B))
            {
                // Blitz!

                InitializeBlitz(frameInfo, ref player, ref item, ref subItem);
                return (true, false);
            }
            else if (subItem.CodeId == (int)PlayerIdentifier.Skater)
            {
                // 0x34000 is 212992. Under hasNinpoKageBunshin it becomes 212992 + 106496 =
                // 319488.
                var runSpeed = 0x34000;
                if (GameSessionConfiguration.data.hasNinpoKageBunshin)
                {
                    runSpeed += runSpeed / 2;
                }
                ProcessRun(frameInfo, ref player, ref item, ref subItem, controller, runSpeed);
                didRun = true;

                // In classic controls the run ends the frame's checks with success, so no attack
                // can start while running. Smooth controls go on to the attack checks below.
                if (!smoothControls)
                {
                    // Stop here if running is enabled with Skater and we're in Classic mode
                    return (true, didRun);
                }
            }
        }

        if (player.inputState.HasFlag(InputButtons.B))
        {
            // Attacks

            var charHasWeapon = item.status4.HasFlag(ObjectStatus4.b0_HasWeapon);

            if (charHasWeapon)
            {
                // A held grenade is thrown on B instead of being swung, and the pickup check is
                // skipped.
                var isGrenade = false;
                game.ActOnSubItem(item.heldItemId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    isGrenade = subItem.entityType == EntityType.Grenade;
                });

                if (isGrenade)
                {
                    InitializeWeaponThrow(frameInfo, ref subItem);
                    return (true, didRun);
                }
            }

            // A pickup takes priority over a weapon attack or punch when the pickup request is on
            // and an item is in reach.
            if (pickUpInputPressed && controller != null && controller.CheckPickUpItem(frameInfo, ref player.characterModel))
            {
                InitializePickUpItem(ref item, ref subItem);
                return (true, didRun);
            }
            else if (charHasWeapon)
            {
                InitializeWeaponAttack(frameInfo, ref player, ref item, ref subItem);
                return (true, didRun);
            }
            else
            {
                InitializeAttackCombo(frameInfo, ref player, ref item, ref subItem);
                return (true, didRun);
            }
        }
        else if (pickUpInputPressed && controller != null && controller.CheckPickUpItem(frameInfo, ref player.characterModel))
        {
            InitializePickUpItem(ref item, ref subItem);
            return (true, didRun);
        }

        // Special moves are the last resort. Their success becomes the first result, while didRun
        // still reports a run done this frame.
        return (controller != null && controller.CheckSpecialMoves(frameInfo, ref player, ref item, ref subItem), didRun);
    }

    private static bool SmoothCheckIfCanWalk(in PlayerModel player)
    {
        // For example, right after an attack comboResetTimer is 16; with no extra delay, walking
        // waits until it has dropped to 12.
        return player.characterModel.comboResetTimer + player.extraDelayAfterMove <= MinStiffnessFrames;
    }

    private static (int, int) GetWalkingSpeed(in SubItemModel subItem)
    {
        // Without logic data both speeds are zero, so walking still sets the walk animation but
        // adds no velocity.
        var logicData = ContentPacksUtils.GetLogicData(subItem);

        if (logicData == null)
        {
            return default;
        }

        // Shifting left by 8 scales the walk speed. For example, walkSpeed 256 gives 65536 across
        // and 32768 in depth; under hasNinpoKageBunshin these become 98304 and 49152.
        var walkSpeed = logicData.walkSpeed;
        walkSpeed <<= 8;
        var advWalkSpeed = walkSpeed >> 1;

        if (GameSessionConfiguration.data.hasNinpoKageBunshin)
        {
            walkSpeed += walkSpeed / 2;
            advWalkSpeed += advWalkSpeed / 2;
        }

        return (walkSpeed, advWalkSpeed);
    }

    /// <summary>
    /// Walks with the held directions: walkSpeed across, half of it in depth. A held side turns
    /// the fighter and may grab a character walked into; smooth controls wait for the stiffness
    /// after a move to run out.
    /// </summary>
    private void CheckWalking(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, PlayerController controller)
    {
        if (GameSessionConfiguration.UseSmoothControls && !SmoothCheckIfCanWalk(in player))
        {
            return;
        }

        var (walkSpeed, advWalkSpeed) = GetWalkingSpeed(in subItem);
        var isWalking = false;
        if (player.inputState.HasFlag(InputButtons.HoldRight) || player.inputState.HasFlag(InputButtons.HoldLeft))
        {
            // With both sides held, HoldRight wins and the fighter faces right.
            subItem.IsFacingRight = player.inputState.HasFlag(InputButtons.HoldRight);
            // Walking into a character may start a grab instead. In that case there is no movement
            // or walk animation this frame.
            if (controller != null && controller.CheckGrabWhileMoving(frameInfo, ref player))
            {
                return;
            }
            // The speed is added to velocity2 rather than assigned, so it combines with anything
            // else already added to velocity2 this frame.
            item.velocity2.x += subItem.IsFacingRight ? walkSpeed : -walkSpeed;
            isWalking = true;
        }

        // Depth walking works with or without a sideways direction. The walk animation is set only
        // if some direction was held.
        isWalking |= WalkInDepth(ref player, ref item, advWalkSpeed);
        if (isWalking)
        {
            subItem.SetAnimation(AnimationId.i2_Walk);
        }
    }

    /// <summary>
    /// Moves up or down the depth lanes; returns whether a depth direction was held.
    /// </summary>
    private static bool WalkInDepth(ref PlayerModel player, ref ItemModel item, int advWalkSpeed)
    {
        if (player.inputState.HasFlag(InputButtons.HoldUp))
        {
            // Up is checked first, so holding up and down together moves up.
            item.velocity2.y -= advWalkSpeed;
            return true;
        }
        if (player.inputState.HasFlag(InputButtons.HoldDown))
        {
            item.velocity2.y += advWalkSpeed;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs at runSpeed the way the fighter faces while that direction is held; holding it keeps
    /// the run window (runTimer) open, and letting go ends the run.
    /// </summary>
    private void ProcessRun(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, PlayerController controller, int runSpeed)
    {
        // Letting go of the facing direction clears the double-forward-tap flag and stops the run,
        // with no movement this frame.
        if (!player.inputState.HasFlag(subItem.IsFacingRight ? InputButtons.HoldRight : InputButtons.HoldLeft))
        {
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b4_DoubleForwardTap, false);
            return;
        }

        // runTimer is refilled to 16 on every frame the run direction is held.
        player.characterModel.runTimer = 16;
        item.velocity2.x += subItem.IsFacingRight ? runSpeed : -runSpeed;
        // Depth movement while running uses the half walk speed, including the hasNinpoKageBunshin
        // bonus. It does not use the run speed.
        WalkInDepth(ref player, ref item, GetWalkingSpeed(in subItem).Item2);
        subItem.SetAnimation(AnimationId.i2_Walk);
    }

    private void InitializeHoldBAttack(IUpdateFrameControllableInfo frameInfo, ref SubItemModel subItem)
    {
        subItem.SetAnimation(AnimationId.i62_HoldBAttack);
        subItem.objectMode = (int)ObjectModes.Attack;
        var entityId = subItem.objectIndex;
        // objectIndex is copied to a local first because a lambda cannot capture a ref parameter.
        frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE0", AudioEffect.Channel.sfx, true), 0);
    }

    /// <summary>
    /// InitializeJump indexes this by CodeId, so it covers CodeId 0 to 3. The last two entries
    /// (-0x50000) are larger than the first two (-0x4C000).
    /// </summary>
    public static readonly int[] PlayersJumpForce = new int[] { -311296, -311296, -327680, -327680 };

    private void InitializeJump(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem)
    {
        // Shifts inputState right by 8 so its upper byte lines up with HoldInputButtons. For
        // example, 0x0100 becomes 0x01.
        player.previousHoldButtons1 = (HoldInputButtons)((int)player.inputState >> 8);
        item.modeSpecificTimer = 4;
        subItem.SetAnimation(AnimationId.i4_Jump);
        subItem.objectMode = (int)ObjectModes.Jump;

        var playerIndex = subItem.CodeId;
        item.velocity.y = PlayersJumpForce[playerIndex];
        item.velocity.x = 0;

        var entityId = subItem.objectIndex;
        // Under hasNinpoKageBunshin only entity 0 plays the jump sound. Every other entity jumps
        // silently.
        if (!GameSessionConfiguration.data.hasNinpoKageBunshin || entityId == 0)
        {
            frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE1", AudioEffect.Channel.sfx, true), 0);
        }

        TryClearPauseTimerFix(ref item);
        FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
        ClearComboIfHasInprovements(ref player);
    }

    /// <summary>
    /// This is shared by other moves. Under improvements it clears the combo, sets the reset timer
    /// to 16 and blocks combo advance; without them it changes nothing.
    /// </summary>
    public static void ClearComboIfHasInprovements(ref PlayerModel player)
    {
        if (GameSessionConfiguration.data.hasImprovements)
        {
            ref var chara = ref player.characterModel;
            chara.comboCount = 0;
            chara.comboResetTimer = 16;
            chara.canAdvanceComboCount = false;
        }
    }

    /// <summary>
    /// Any fix mode above NoFix drops a pending hit pause when a move starts, so the new move is
    /// not frozen by it.
    /// </summary>
    public static void TryClearPauseTimerFix(ref ItemModel item)
    {
        if (GameSessionConfiguration.data.bufferGlitchFixMode > GameSessionData.BufferGlitchFixMode.NoFix)
        {
            item.hitPauseTimer = 0;
        }
    }

    private void InitializeBackAttack(ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem)
    {
        subItem.objectMode = (int)ObjectModes.Attack;
        subItem.SetAnimation(AnimationId.i4C_BackAttack);
        player.characterModel.comboCount = 0;
        player.characterModel.comboResetTimer = 16;
        if (GameSessionConfiguration.data.hasImprovements)
        {
            player.characterModel.canAdvanceComboCount = false;
        }

        player.attackSpamTimer = 0;
        player.jumpSpamTimer = 0;

        // MoveEnded is cleared so the back attack is not treated as already finished.
        item.status5 &= ~ObjectStatus5.b2_MoveEnded;
        // Set falling speed.
        item.velocity.y = -0x30000;
        TryClearPauseTimerFix(ref item);
    }

    private void InitializeWeaponThrow(IUpdateFrameControllableInfo frameInfo, ref SubItemModel subItem)
    {
        subItem.objectMode = (int)ObjectModes.ObjectThrow;
        subItem.SetAnimation(AnimationId.i58_WeaponThrow);
        var entityId = subItem.objectIndex;
        frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE4", AudioEffect.Channel.sfx), 0);
    }

    /// <summary>
    /// This is public static so other controllers can start a blitz. It sets up animation, mode,
    /// combo state, velocity, vulnerability and sound.
    /// </summary>
    public static void InitializeBlitz(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem)
    {
        if (GameSessionConfiguration.UseSmoothControls)
        {
            // Under smooth controls the blitz faces the side of the last tap, not the current
            // facing.
            subItem.IsFacingRight = player.lastTapWasRight;
        }

        player.previousHoldButtons1 = player.previousHoldButtons2;
        subItem.SetAnimation(AnimationId.i48_Blitz);
        subItem.objectMode = (int)ObjectModes.Special1;
        player.characterModel.comboCount = 0;
        player.characterModel.comboResetTimer = 16;
        player.attackSpamTimer = 0;
        player.characterModel.canAdvanceComboCount = false;

        item.velocity.x = 0x50000;
        // Set falling speed.
        item.velocity.y = -0x40000;
        if (subItem.CodeId != (int)PlayerIdentifier.Skater)
        {
            // Reset status for all playable characters except Skater.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
        }

        // Max keeps a pending hit pause unless the fix mode is All. Every other character has it
        // cleared whenever the fix mode is above NoFix.
        if (subItem.CodeId != (int)PlayerIdentifier.Max || GameSessionConfiguration.data.bufferGlitchFixMode == GameSessionData.BufferGlitchFixMode.All)
        {
            TryClearPauseTimerFix(ref item);
        }

        var audioEffectId = -1;
        var channel = AudioEffect.Channel.voice;
        // Axel uses sfx sound 20, Max voice 22 and Blaze voice 37. Skater returns here with no
        // sound.
        switch (subItem.CodeId)
        {
            case (int)PlayerIdentifier.Axel:
                audioEffectId = 20;
                channel = AudioEffect.Channel.sfx;
                break;
            case (int)PlayerIdentifier.Max:
                audioEffectId = 22;
                break;
            case (int)PlayerIdentifier.Blaze:
                audioEffectId = 37;
                break;
            case (int)PlayerIdentifier.Skater:
                return;
        }

        var entityId = subItem.objectIndex;
        // For example, Axel's 20 becomes "SE20" on the sfx channel, while Max's stays "22" on the
        // voice channel.
        var soundName = audioEffectId.ToString();
        if (channel != AudioEffect.Channel.voice)
        {
            soundName = "SE" + soundName;
        }

        frameInfo.Schedule(() => new AudioEffect(
            entityId,
            ContentPacks.OriginalPackHash,
            soundName, channel), 0);
    }

    private void InitializePickUpItem(ref ItemModel item, ref SubItemModel subItem)
    {
        // The fighter is not vulnerable during a pickup.
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
        subItem.SetAnimation(AnimationId.i1C_Pick);
        subItem.objectMode = (int)ObjectModes.Pick;
    }

    private void InitializeWeaponAttack(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem)
    {
        ref var game = ref frameInfo.EditableGameState;

        subItem.objectMode = (int)ObjectModes.WeaponAttack;

        var weaponCodeId = 0;
        game.ActOnSubItem(item.heldItemId, (ref GameModel _, ref SubItemModel subItem) =>
        {
            weaponCodeId = subItem.CodeId;
        });

        // Each weapon code steps two animation ids from 0x54. For example, weaponCodeId 30 gives
        // 0x54 and 31 gives 0x56.
        var anim = (AnimationId)(0x54 + (weaponCodeId - 30) * 2);
        subItem.SetAnimation(anim);

        var entityId = subItem.objectIndex;
        // Only the pipe and sword animations schedule a sound here. Other weapons swing silently.
        switch (anim)
        {
            case AnimationId.i56_UsePipe:
                frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE3", AudioEffect.Channel.sfx), 0);
                break;
            case AnimationId.i5A_UseSword:
                frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "28", AudioEffect.Channel.voice), 0);
                break;
        }

        TryClearPauseTimerFix(ref item);
    }

    private void InitializeAttackCombo(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem)
    {
        ref var chara = ref player.characterModel;
        var attackStep = chara.comboCount;

        AnimationId newAnimation;
        // comboCount picks the hit: 4 gives the third punch, 6 gives a finisher, and any other
        // count, including 0, gives a normal punch.
        switch (attackStep)
        {
            case 4:
                newAnimation = AnimationId.i3C_ThirdPunch;
                break;
            case 6:
                // The finisher depends on how far comboResetTimer has fallen from 16. Values 13
                // and below give ComboEndA, while 14 to 16 give ComboEndB.
                if (chara.comboResetTimer < 14)
                {
                    newAnimation = AnimationId.i3E_ComboEndA;
                }
                else
                {
                    newAnimation = AnimationId.i40_ComboEndB;
                }
                break;
            default:
                newAnimation = AnimationId.i3A_NormalPunch;
                break;
        }

        subItem.SetAnimation(newAnimation);
        subItem.objectMode = (int)ObjectModes.Attack;
        // The timer is refilled to 16, keeping the combo count alive for the next 16 standing
        // frames. Combo advance stays off until other code turns it on.
        chara.comboResetTimer = 16;
        chara.canAdvanceComboCount = false;

        var entityId = subItem.objectIndex;
        frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE0", AudioEffect.Channel.sfx, true), 0);
        TryClearPauseTimerFix(ref item);
    }
}
