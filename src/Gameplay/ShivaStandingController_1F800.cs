/*
 * Drives Shiva while he stands. Each frame UpdateMove makes him hittable, checks for hits and
 * grabs, finds the target and dispatches on enemy.mode through the enemyActions delegate table.
 * The movement modes (0 to 8) walk or wait until their mode timer runs out or the target comes
 * close, then fall into CheckArea_1FA44 and CheckGroundPosition_1FA6E. Those two choose a grab, a
 * block, the punch chain, a jump, a dash or a walk from the target's distance and from random
 * rolls against the ShivaAI and timer fields. Modes 9 to 12 form the attack chain, each counting
 * the mode timer down before its hit and then stepping enemy.mode forward. All methods share the
 * EnemyModel passed by ref and, within a frame, one CheckDistanceData.
 */
namespace Sor2NewEra.Gameplay
{

  /// <summary>
  /// Shiva's UpdateMove_0175 for ModeId_0 (Standing).
  /// Selects a behavior mode from an action array and executes it.
  /// </summary>
  public partial class ShivaStandingController_1F800 : IEnemyMoveController
  {
    /// <summary>
    /// Indexed by enemy.mode, so each entry's position is its mode number. Reordering the entries
    /// changes which behaviour a mode value selects, and EnemyMode_8_Walk_1FACE and Punch_1FB02
    /// write 8 and 9 directly.
    /// </summary>
    readonly EnemyController.EnemyActionMode[] enemyActions;

    /// <summary>
    /// Each construction overwrites this field, so it always refers to the most recently created
    /// instance.
    /// </summary>
    public static ShivaStandingController_1F800 Instance;

    public ShivaStandingController_1F800()
    {
      enemyActions = new EnemyController.EnemyActionMode[]
      {
        StayIdle_1F896,               // 0: StayIdle
        TakeRandomDirection_1F924,    // 1: TakeRandomDirection
        ChasePlayer_1F916,            // 2: ChasePlayer
        KeepSafeDistance_1F8CE,       // 3: KeepSafeDistance
        CircleAround_1F8BC,           // 4: CircleAround
        Retreat_1F8EA,                // 5: Retreat
        Approach_1F900,               // 6: Approach
        SetEnemyMode5AndRepeat_1F84A, // 7: SetEnemyMode5AndRepeat
        UpdateMovementWithWalkAnimation_1F94A, // 8: UpdateMovementWithWalkAnimation
        Punch_1F958,                  // 9: Punch
        HardPunch_1F996,              // 10: HardPunch
        KnockOut_1F9D4_B,             // 11: KnockOut
        DefSpecial_1FA14_C,           // 12: DefSpecial
      };
      Instance = this;
    }

    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref CharacterModel character = ref enemy.characterModel;
      ref ItemModel item = ref character.itemModel;

      // Runs before the hit check, so the copy into abadedeSpecificTargetId_C8 happens even on
      // frames where a hit or grab ends the update.
      enemy.abadedeSpecificTargetId_C8 = enemy.MinTimerMode_7_FE;

      // Standing always leaves Shiva hittable, including after states such as the vault that clear
      // the flag. The vertical component of velocity3 is zeroed on every standing frame.
      item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
      item.velocity3.y = 0;

      // A hit or grab takes over the frame, so no action runs.
      if (controller.CheckHitsAndGrabs(frameInfo, ref character))
        return;

      EnemyController.CheckDistanceData distances = new EnemyController.CheckDistanceData();
      // The check first runs with the flag true. Only when it fails is the fallback tried, which
      // repeats it with false.
      if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distances, true))
      {
        OnAllPlayersInactive_1F858(frameInfo, ref enemy, controller);
        return;
      }

      // Facing is updated before the action runs, so the actions below see the current side of the
      // target.
      controller.UpdateOrientation(ref game, ref enemy, distances.isTargetToTheRight_d1_0);
      ExecuteEnemyAction_1F822(frameInfo, ref enemy, controller, ref distances);
    }

    /// <summary>
    /// A mode outside 0 to 12 only logs an error. Shiva then does nothing that frame, and the mode
    /// stays unchanged for the next frame.
    /// </summary>
    private void ExecuteEnemyAction_1F822(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      int mode = enemy.mode;
      if (mode >= 0 && mode < enemyActions.Length)
      {
        enemyActions[mode](frameInfo, ref enemy, controller, ref data);
      }
      else
      {
        UnityEngine.Debug.LogError("Invalid Shiva enemy mode " + mode);
      }
    }

    /// <summary>
    /// Fallback when the first distance check finds no target. It repeats the check with the flag
    /// false. If a target is found, Shiva turns toward it and walks at speed 12 toward a distance
    /// of 128 from it. Otherwise he stands idle.
    /// </summary>
    private void OnAllPlayersInactive_1F858(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref GameModel game = ref frameInfo.EditableGameState;

      EnemyController.CheckDistanceData data = new EnemyController.CheckDistanceData();
      if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
      {
        StayIdle_1F896(frameInfo, ref enemy, controller, ref data);
        return;
      }

      controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
      // With the timer at 2, the walk below runs about three frames before
      // SubtractTimerAndCheckArea_1F8B2 sends Shiva back to CheckArea_1FA44.
      enemy.modeTimer = 2;

      Direction moveDirection;
      // The check can fail outright or succeed with Direction.Invalid. Both cases mean there is no
      // useful move, so Shiva idles instead.
      if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, 128, out moveDirection) || moveDirection == Direction.Invalid)
      {
        StayIdle_1F896(frameInfo, ref enemy, controller, ref data);
        return;
      }

      enemy.movingDinrection = (int)moveDirection;
      enemy.movementSpeed = 12;
      UpdateMovementWithWalkAnimation_1F94A(frameInfo, ref enemy, controller, ref data);
    }

    /// <summary>
    /// Mode 0. Shiva stops in place, but his timer still runs. With a timer of 0, the very next
    /// call re-plans through CheckArea_1FA44; the dash, jump and special rely on this by setting
    /// mode 0 and timer 0.
    /// </summary>
    private void StayIdle_1F896(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref ItemModel item = ref enemy.characterModel.itemModel;
      item.subItemModel.SetAnimation(AnimationId.i0_Standing);
      item.velocity2 = IntVector2Model.zero;
      SubtractTimerAndCheckArea_1F8B2(frameInfo, ref enemy, controller);
    }

    /// <summary>
    /// Shared tail of modes 1 to 4. Shiva keeps walking in the direction already stored in
    /// movingDinrection unless the target is close and open to attack, in which case he re-plans at
    /// once.
    /// </summary>
    private void TakeRandomDirection_1F924(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref ItemModel item = ref enemy.characterModel.itemModel;

      bool isTargetVulnerable = false;
      // isTargetVulnerable starts false. Unless the callback runs and finds the flag set, the walk
      // branch below is taken.
      game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) => { isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable); });

      // Shiva walks on if the target is not vulnerable, if Shiva is invincible, if the target is
      // 200 or more away across, or if it is both 24 or more away in total and more than 7 away in
      // depth. For example, x 30 and y 5 passes (y ≤ 7) and goes to CheckArea_1FA44. x 20 and y 10
      // (sum 30, y > 7) keeps walking.
      if (!isTargetVulnerable || item.invincibilityTimer != 0 || (data.distance_d2_d3.x + data.distance_d2_d3.y >= 24 && data.distance_d2_d3.y > 7) || data.distance_d2_d3.x >= 200)
      {
        UpdateMovementWithWalkAnimation_1F94A(frameInfo, ref enemy, controller, ref data);
        return;
      }

      CheckArea_1FA44(frameInfo, ref enemy, controller);
    }

    private void ChasePlayer_1F916(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
      enemy.movingDinrection = (int)direction;
      TakeRandomDirection_1F924(frameInfo, ref enemy, controller, ref data);
    }

    private void KeepSafeDistance_1F8CE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;

      Direction moveDirection;
      // The wanted distance comes from enemy.distance. If there is no usable direction, Shiva
      // idles instead of walking.
      if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, enemy.distance, out moveDirection) || moveDirection == Direction.Invalid)
      {
        StayIdle_1F896(frameInfo, ref enemy, controller, ref data);
        return;
      }

      enemy.movingDinrection = (int)moveDirection;
      TakeRandomDirection_1F924(frameInfo, ref enemy, controller, ref data);
    }

    private void CircleAround_1F8BC(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      // data is passed by ref, so this overwrite of manhattanDistance_d0 with enemy.distance is
      // what GetCirclingDirection reads. It also stays in data for the rest of this call chain.
      data.manhattanDistance_d0 = enemy.distance;
      Direction circlingDir = controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
      enemy.movingDinrection = (int)circlingDir;
      TakeRandomDirection_1F924(frameInfo, ref enemy, controller, ref data);
    }

    private void Retreat_1F8EA(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      Direction directionTowards = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
      // XOR with 4 toggles bit 2 of the direction index. For example, 2 becomes 6 and 5 becomes 1,
      // which points Shiva away from the direction toward the target.
      enemy.movingDinrection = (int)directionTowards ^ 4;
      UpdateMovementWithWalkAnimation_1F94A(frameInfo, ref enemy, controller, ref data);
    }

    private void Approach_1F900(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      Direction directionTowards = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
      // Offsets the direction toward the target by enemy.distance and wraps the result into 0 to
      // 7. For example, a direction of 6 plus a distance of 3 gives 9, and 9 & 7 is 1.
      enemy.movingDinrection = ((int)directionTowards + enemy.distance) & 7;
      UpdateMovementWithWalkAnimation_1F94A(frameInfo, ref enemy, controller, ref data);
    }

    /// <summary>
    /// Mode 7. SetEnemyMode_5 picks a new mode, the distances are refreshed with the flag false,
    /// and the new mode is dispatched in the same frame, so no frame is spent in mode 7.
    /// </summary>
    private void SetEnemyMode5AndRepeat_1F84A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      controller.SetEnemyMode_5(ref game, ref enemy);
      controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
      ExecuteEnemyAction_1F822(frameInfo, ref enemy, controller, ref data);
    }

    /// <summary>
    /// Mode 8, and the shared move step for other modes. It applies movement with inertia in
    /// movingDinrection, then counts the mode timer down toward a re-plan.
    /// </summary>
    private void UpdateMovementWithWalkAnimation_1F94A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 70);
      SubtractTimerAndCheckArea_1F8B2(frameInfo, ref enemy, controller);
    }

    private void Punch_1F958(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref SubItemModel item = ref enemy.characterModel.itemModel.subItemModel;

      // The post-decrement fires the punch once the timer was already 0. A timer of 3 therefore
      // waits three calls and punches on the fourth.
      if (enemy.modeTimer-- > 0)
        return;

      // Mode 9 becomes 10, so HardPunch_1F996 takes over. The random timer set next is the delay
      // that the hard punch counts down before its own hit.
      enemy.mode++;
      enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.ShivaAI_C0, enemy.ShivaAI_C0);
      item.objectMode = 22;
      item.SetAnimation(48);

      int enemyId = item.objectIndex;
      frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
    }

    private void HardPunch_1F996(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref SubItemModel item = ref enemy.characterModel.itemModel.subItemModel;

      if (enemy.modeTimer-- > 0)
        return;

      enemy.mode++;
      // Same pattern as the first punch, one step on: mode 10 becomes 11 (KnockOut_1F9D4_B). The
      // delay comes from ShivaAI_C1, passed as both arguments.
      enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.ShivaAI_C1, enemy.ShivaAI_C1);
      item.objectMode = 24;
      item.SetAnimation(50);

      int enemyId = item.objectIndex;
      frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm, false), 0);
    }

    private void SubtractTimerAndCheckArea_1F8B2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      // The post-decrement means a timer of 0 or less re-plans on this call. A timer of n re-plans
      // on call n + 1.
      if (enemy.modeTimer-- <= 0)
        CheckArea_1FA44(frameInfo, ref enemy, controller);
    }

    private void TryToJump_1FBC2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      // Uses the low byte of the scramble (0 to 255). ShivaAI_C4 is the number of values out of
      // 256 that lead to a jump. For example, 64 gives a jump on about one roll in four; otherwise
      // Shiva walks.
      if ((game.ScrambleNumber() & 0xFF) < enemy.ShivaAI_C4)
      {
        Jump_1FBD2(frameInfo, ref enemy, controller, ref data);
        return;
      }
      EnemyMode_8_Walk_1FACE(frameInfo, ref enemy, controller, ref data);
    }

    /// <summary>
    /// Called when the target is within grab reach. The grab is refused, and the choice passed to
    /// CheckGroundPosition_1FA6E, if the target cannot be grabbed: not vulnerable, already in a
    /// grab, off the ground, or invincible. With improvements enabled, animation ids 74 and 75 (id
    /// / 2 == 37) during their first 20 frames of progress also refuse the grab.
    /// </summary>
    private void Throw_1FBFE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      bool shouldGoToGroundPosition = false;
      game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
      {
        shouldGoToGroundPosition = !item.status1.HasFlag(ObjectStatus1.b7_Vulnerable)
          || item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)
          || item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)
          || item.velocity3.y != 0 || item.invincibilityTimer != 0 || (GameSessionConfiguration.data.hasImprovements && item.subItemModel.currentAnimationId / 2 == 37 && item.subItemModel.currentAnimationFrameProgress < 20);
      });

      if (shouldGoToGroundPosition)
      {
        CheckGroundPosition_1FA6E(frameInfo, ref enemy, controller, ref data);
        return;
      }

      // Even a grabbable target is grabbed only when the low byte rolls below
      // RandomTimerMode_7_FF. Otherwise Shiva idles in mode 0 for a timer of 2.
      if ((game.ScrambleNumber() & 0xFF) >= enemy.RandomTimerMode_7_FF)
      {
        enemy.modeTimer = 2;
        enemy.mode = 0;
        StayIdle_1F896(frameInfo, ref enemy, controller, ref data);
        return;
      }

      // Facing and object index are copied into plain locals before the lambda below. C# lambdas
      // cannot capture ref locals.
      ref CharacterModel character = ref enemy.characterModel;
      ref ItemModel item = ref character.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;
      bool isFacingRight = subItem.IsFacingRight;
      // Links both characters: Shiva records the target as attackedCharacterId and the target
      // records Shiva as attackerCharacterId. The other id on each side is set to -1.
      item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, true);
      character.attackedCharacterId = enemy.homingTargetId;
      character.attackerCharacterId = -1;
      int objectIndex = subItem.objectIndex;

      game.ActOnCharacter(enemy.homingTargetId, (ref GameModel game, ref CharacterModel targettedCharacter) =>
      {
        ref ItemModel playerItem = ref targettedCharacter.itemModel;
        ref SubItemModel playerSubItem = ref playerItem.subItemModel;
        playerItem.status1.SetFlag(ObjectStatus1.b0_WasHitFromRight, !isFacingRight);
        playerItem.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, true);
        targettedCharacter.attackerCharacterId = objectIndex;
        targettedCharacter.attackedCharacterId = -1;

        // When both face the same way, Shiva is behind the target, so it plays the back-grabbed
        // pose (object mode 14). Otherwise it plays the front-grabbed pose (object mode 12).
        if (isFacingRight == playerSubItem.IsFacingRight)
        {
          playerSubItem.SetAnimation(AnimationId.iE_BeingBackGrabbed);
          playerSubItem.objectMode = 14;
        }
        else
        {
          playerSubItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
          playerSubItem.objectMode = 12;
        }
      });

      // Mode 0 with the MinTimerMode_7_FE timer sets up the idle wait that follows. CheckGrab then
      // runs with the grab flags already set on both characters.
      enemy.modeTimer = enemy.MinTimerMode_7_FE;
      enemy.mode = 0;
      controller.CheckGrab(frameInfo, ref character);
    }

    private void CheckGroundPosition_1FA6E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref ItemModel item = ref enemy.characterModel.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;

      // The target is more than 7 away in depth, out of line for any attack here, so the
      // controller picks a random mode.
      if (data.distance_d2_d3.y > 7)
      {
        controller.SetRandomEnemyMode(ref game, ref enemy);
        return;
      }

      bool isTargetAttacking = false;
      bool isTargetVulnerable = false;
      bool isTargetInvincible = false;
      game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
      {
        ref SubItemModel targettedSubItem = ref targettedItem.subItemModel;
        isTargetAttacking = targettedSubItem.nextAnimationId >= 48;
        isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
        isTargetInvincible = targettedItem.invincibilityTimer != 0;
      });

      // Shiva blocks if the target is starting an attack (next animation id 48 or above) while
      // facing opposite to him, is within 70 across, and the roll passes. The roll uses <=, so a
      // RandomTimerMode_6_FD of 0 still blocks on one value in 256. The block lasts 15 frames in
      // object mode 38.
      if (isTargetAttacking && data.isTargetFacingOppositeDirection_d1_2 && (game.ScrambleNumber() & 0xFF) <= enemy.RandomTimerMode_6_FD && data.distance_d2_d3.x <= 70)
      {
        item.status5.SetFlag(ObjectStatus5.b0_IsBlocking, true);
        enemy.modeTimer = 15;
        item.velocity.x = 0;
        subItem.SetAnimation(AnimationId.i20_Blocking);
        subItem.objectMode = 38;
        return;
      }

      if (!isTargetVulnerable)
      {
        controller.SetRandomEnemyMode(ref game, ref enemy);
        return;
      }

      if (isTargetInvincible)
      {
        EnemyMode_8_Walk_1FACE(frameInfo, ref enemy, controller, ref data);
        return;
      }

      // Distance bands across: under 68 starts the punch chain, 68 to 129 tries a jump, and 130 to
      // 199 tries a dash. 200 or more, or a failed roll in either band, falls back to a walk.
      if (data.distance_d2_d3.x < 68)
      {
        Punch_1FB02(frameInfo, ref enemy, controller, ref data);
        return;
      }

      if (data.distance_d2_d3.x < 130)
      {
        TryToJump_1FBC2(frameInfo, ref enemy, controller, ref data);
        return;
      }

      if (data.distance_d2_d3.x < 200)
      {
        Dash_1FB86(frameInfo, ref enemy, controller, ref data);
        return;
      }

      EnemyMode_8_Walk_1FACE(frameInfo, ref enemy, controller, ref data);
    }

    private void Dash_1FB86(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;

      // A dash happens only when the low byte rolls below ShivaAI_C3; otherwise Shiva walks toward
      // the target.
      if ((game.ScrambleNumber() & 0xFF) >= enemy.ShivaAI_C3)
      {
        EnemyMode_8_Walk_1FACE(frameInfo, ref enemy, controller, ref data);
        return;
      }

      ref SubItemModel item = ref enemy.characterModel.itemModel.subItemModel;
      item.IsFacingRight = data.isTargetToTheRight_d1_0;
      // Mode 0 with timer 0 means that on Shiva's next standing frame StayIdle_1F896 re-plans at
      // once.
      enemy.mode = 0;
      enemy.modeTimer = 0;
      item.objectMode = 48;
      item.SetAnimation(AnimationId.i1A_Dash);
    }

    /// <summary>
    /// Re-plans once a mode runs out or the target comes close: with nobody to fight Shiva
    /// wanders, a target within grab reach is grabbed (Throw_1FBFE), anything else is handled by
    /// the distance bands of CheckGroundPosition_1FA6E.
    /// </summary>
    private void CheckArea_1FA44(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      // The standing pose is set first, so every branch below starts from it unless it sets its
      // own animation.
      enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);

      EnemyController.CheckDistanceData data = new EnemyController.CheckDistanceData();
      // This uses a fresh CheckDistanceData with the flag true, rather than the data the caller
      // was using.
      if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
      {
        controller.SetEnemyMode_1(ref game, ref enemy);
        return;
      }

      // Grab reach is at most 7 in depth and under 24 across.
      if (data.distance_d2_d3.y <= 7 && data.distance_d2_d3.x < 24)
      {
        Throw_1FBFE(frameInfo, ref enemy, controller, ref data);
        return;
      }

      CheckGroundPosition_1FA6E(frameInfo, ref enemy, controller, ref data);
    }

    // Walks straight at the target (mode 8) at the chase speed for the chase time.
    private void EnemyMode_8_Walk_1FACE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      // Mode 8 maps to UpdateMovementWithWalkAnimation_1F94A in the table. Later frames therefore
      // just walk until TimerMode_2_EC runs out, and then Shiva re-plans.
      enemy.mode = 8;
      enemy.movementSpeed = EnemyController.GetRandomValue_1(ref game, enemy.MinSpeedMode_2_ED, enemy.RandomSpeedMode_2_EE);
      enemy.movingDinrection = (int)controller.GetDirectionTowardsTarget(ref game, ref enemy, ref data);
      enemy.modeTimer = enemy.TimerMode_2_EC;
    }

    // Starts the punch chain (modes 9 to 12) after the usual random attack delay.
    private void Punch_1FB02(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      // Index 9 is Punch_1F958, which counts this delay down before the first hit.
      enemy.mode = 9;
      enemy.modeTimer = EnemyController.GetRandomValue_1(ref frameInfo.EditableGameState, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
    }

    /// <summary>
    /// Jumps at a target 68 to 129 away (mode 46, jump animation 4): the horizontal speed is
    /// chosen so the 40-frame arc (-5 px start, 0x4000 gravity) lands about 40 px in front of it,
    /// and the jump controller turns the jump into a jump attack once in reach.
    /// </summary>
    private void Jump_1FBD2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref ItemModel item = ref enemy.characterModel.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;

      subItem.IsFacingRight = data.isTargetToTheRight_d1_0;
      // Zeroing mode and timer makes StayIdle_1F896 re-plan at once when Shiva is back in this
      // controller.
      enemy.mode = 0;
      enemy.modeTimer = 0;
      // The horizontal speed is in 16.16 fixed point. A target 100 away gives (60 << 16) / 40 =
      // 0x18000, which is 1.5 px per frame. The lowest band value, 68, gives 28 / 40 px, so the
      // speed is never negative here.
      item.velocity.x = ((data.distance_d2_d3.x - 40) << 16) / 40;
      if (!subItem.IsFacingRight)
        item.velocity.x = -item.velocity.x;
      item.velocity.y = -(5 << 16);
      item.velocity3.y = 0;
      subItem.objectMode = 46;
      subItem.SetAnimation(AnimationId.i4_Jump);

      int enemyId = subItem.objectIndex;
      frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE3", AudioEffect.Channel.sfx, false), 0);
    }

    // Third hit of the chain: the knock-out blow (mode 30 attack, animation 52), if the target is
    // still in punch range; otherwise Shiva re-plans.
    private void KnockOut_1F9D4_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref SubItemModel item = ref enemy.characterModel.itemModel.subItemModel;

      // This range check runs before the timer, so the chain is abandoned mid-delay as soon as the
      // target leaves punch range.
      if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x >= 68)
      {
        CheckArea_1FA44(frameInfo, ref enemy, controller);
        return;
      }

      if (enemy.modeTimer-- > 0)
        return;

      // From 11 this becomes 12 (DefSpecial).
      enemy.mode++;
      // ShivaAI_C2 supplies the delay that DefSpecial_1FA14_C counts down before the special.
      enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.ShivaAI_C2, enemy.ShivaAI_C2);
      item.objectMode = 30;
      item.SetAnimation(52);

      int enemyId = item.objectIndex;
      frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE52", AudioEffect.Channel.sfxBgm, false), 0);
    }

    // Ends the chain with the invincible spinning special (mode 40) while the target is close,
    // then Shiva is back to idle.
    private void DefSpecial_1FA14_C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
      ref ItemModel item = ref enemy.characterModel.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;

      // Same range check as the knock-out, so a target that steps away during the delay breaks the
      // chain.
      if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x >= 68)
      {
        CheckArea_1FA44(frameInfo, ref enemy, controller);
        return;
      }

      if (enemy.modeTimer-- > 0)
        return;

      // Mode and timer are reset so the next standing frame re-plans at once. The 25-frame
      // invincibility also keeps TakeRandomDirection_1F924 from re-planning early while it lasts.
      enemy.mode = 0;
      enemy.modeTimer = 0;
      item.invincibilityTimer = 25;
      subItem.SetAnimation(AnimationId.i3E_DefSpecialByShiva);
      subItem.objectMode = 40;

      int enemyId = subItem.objectIndex;
      frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "29", AudioEffect.Channel.voice, false), 0);
    }
  }
}
