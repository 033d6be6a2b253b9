/*
 * Runs one standing enemy each frame. It marks him vulnerable, lets hits and grabs take over, and
 * otherwise dispatches on enemy.mode through a twelve-entry action table. The walking modes steer
 * movingDinrection and count modeTimer down. When the timer drops below zero, CheckArea_1952E
 * measures the homing target again and picks the next step: a random mode, a fast walk in mode 8,
 * the spread sequence through modes 9, 10 and 11, a punch, a block or a catch of an airborne
 * target. The table is built in the constructor, which also stores the instance in the static
 * Instance field.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay;

public partial class KickboxerStandingController_1930A:IEnemyMoveController
{
    //19326
    private readonly EnemyController.EnemyActionMode[] enemyActions;

    //----
    public static KickboxerStandingController_1930A Instance;

    public KickboxerStandingController_1930A()
    {
        // The array index equals enemy.mode, so the order is fixed. Moving an entry changes which
        // behaviour a stored mode runs; for example, CheckArea_1952E relies on index 8 being the
        // plain walk.
        enemyActions = new EnemyController.EnemyActionMode[]
        {
            //19356
            StayIdle_193AA_0, // 193AA  // Mode 0 
            TakeRandomDirection_19438_1, //193AA    // Mode 1
            ChasePlayer_1942A_2, //Mode 2
            KeepSafeDistance_193E2_3, // 193E2 //Mode 3
            CircleAround_193D0_4,
            Retreat_193FE_5,
            Approach_19414_6,
            SetEnemyMode5AndRepeat_1934C_7,
            UpdateMovementWithWalkAnimation_19452_8,
            loc_19460_9,
            loc_194A0_A,
            loc_194EE_B
        };
        // Each construction overwrites Instance, so the last instance built is the one shared.
        Instance = this;
    }
    
    //1930E
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref var game = ref frameInfo.EditableGameState;
        ref var character = ref enemy.characterModel;
        ref var item = ref character.itemModel;

        // This is set on every frame before the hit check, so a standing kickboxer is hittable
        // again whatever a previous move did to the flag.
        item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
        // A nonzero velocity3.y is what the catch test reads as airborne, so zeroing it here keeps
        // him grounded.
        item.velocity3.y = 0;
        
        
        // When a hit or grab was handled, the rest of this frame's move is skipped.
        if(controller.CheckHitsAndGrabs(frameInfo, ref character))
            return;

        //19336    
        EnemyController.CheckDistanceData data = default;
        // A false result sends him to the fallback, which retries the same check with the extra
        // argument false.
        if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data))
        {
            OnAllPlayersInactive_1935A(frameInfo, ref enemy, controller);
            return;
        }
        
        //19352
        controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
        // data is passed by ref, so an action can overwrite its fields before passing it on to
        // controller calls.
        ExecuteEnemyAction_19326(frameInfo, ref enemy, controller, ref data);

    }

    private void ExecuteEnemyAction_19326(IUpdateFrameControllableInfo frameInfo,ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // The range check guards the table index. An out-of-range mode only logs, and the enemy
        // does nothing this frame.
        if (enemy.mode>=0&&enemy.mode< enemyActions.Length)            
        {
            enemyActions[enemy.mode]?.Invoke(frameInfo, ref enemy, controller, ref data);
        }
        else
        {
            Debug.LogError("Invalid Kickboxer enemy mode "+ enemy.mode);
            
        }
    }

    /// <summary>
    /// Handles frames where the normal target check failed. Either a retry succeeds and he walks
    /// toward a distance of 112, or he keeps idling or walking, or the controller resets him to
    /// mode 0 or 1.
    /// </summary>
    private void OnAllPlayersInactive_1935A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref var game = ref frameInfo.EditableGameState;
        //loc_1935A
        EnemyController.CheckDistanceData data = default;
        if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
        {
            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
            // modeTimer is reset to 2 on every frame of this branch, and the idle or walk step
            // only lowers it to 1. So CheckArea_1952E is not reached while this branch keeps
            // running.
            enemy.modeTimer = 2;
            // When no usable direction comes back, he stands instead of walking at speed 12.
            if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data,112, out var direction) ||
                direction == Direction.Invalid)
            {
                StayIdle_193AA_0(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                enemy.movingDinrection = (int)direction;
                enemy.movementSpeed = 12;
                UpdateMovementWithWalkAnimation_19452_8(frameInfo, ref enemy, controller, ref data);
            }
        }
        else
        {
            // Without a target he keeps idling in mode 0 or walking in mode 1 unless modeTimer
            // sits at exactly 1. In that case, or in any other mode, the controller picks between
            // modes 0 and 1.
            if (enemy.modeTimer != 1)
            {
                if (enemy.mode == 0)
                {
                    StayIdle_193AA_0(frameInfo, ref enemy, controller, ref data);
                    return;
                }
                if (enemy.mode == 1)
                {
                    UpdateMovementWithWalkAnimation_19452_8(frameInfo, ref enemy, controller, ref data);
                    return;
                }
            }
            controller.SetInactivityEnemyMode_0_Or_1(ref game, ref enemy);
        }
    }

    private void StayIdle_193AA_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref var item = ref enemy.characterModel.itemModel;
        item.subItemModel.SetAnimation(AnimationId.i0_Standing);
        // Velocity is cleared so idle frames do not drift. The countdown after it can still switch
        // the mode in this same frame.
        item.velocity2 = IntVector2Model.zero;
        SubtractTimerAndCheckArea_193C6(frameInfo, ref enemy, controller);
    }
    
    //1938E
    private void TakeRandomDirection_19438_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // This is mode 1, and also the shared tail of modes 2, 3 and 4 after they set
        // movingDinrection. He walks unless the target is vulnerable, at most 7 away vertically
        // and under 88 horizontally; then CheckArea_1952E runs at once. For example, y 5 and x 60
        // skip the walk and re-plan.
        ref var game = ref frameInfo.EditableGameState;
        bool isTargetVulnerable = false;
        // The flag is read inside a callback, so the result is copied out into a local bool that
        // keeps its false start value unless the callback runs.
        game.ActOnItem(enemy.homingTargetId, checkTargetVulnerable);
        void checkTargetVulnerable(ref GameModel game, ref ItemModel targettedItem)
            => isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
        
        
        //19410
        if(!isTargetVulnerable||data.distance_d2_d3.y>7||data.distance_d2_d3.x>=88)
            UpdateMovementWithWalkAnimation_19452_8(frameInfo,ref enemy, controller, ref data);
        else//1941A
            CheckArea_1952E(frameInfo, ref enemy, controller);
    }



    private void ChasePlayer_1942A_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // This gets the direction toward the target; the mode-1 rule then decides between walking
        // and re-planning.
        var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy,
            ref data);
    
        //loc_1943A
        enemy.movingDinrection = (int)direction;
        TakeRandomDirection_19438_1(frameInfo, ref enemy, controller, ref data);
    }

    private void KeepSafeDistance_193E2_3(IUpdateFrameControllableInfo frameInfo,
        ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // enemy.distance is the wanted distance here. Without a valid direction he idles, which
        // still counts the timer down.
        if (controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy,
                ref data,enemy.distance, out var direction) && direction != Direction.Invalid)
        {
            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_19438_1(frameInfo, ref enemy, controller, ref data);
        }
        else
        {
            StayIdle_193AA_0(frameInfo, ref enemy, controller, ref data);
        }
    }

    //193D0
    private void CircleAround_193D0_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // This overwrites the measured manhattan distance in data with enemy.distance, so
        // GetCirclingDirection sees that value in the field. CheckArea_1952E builds its own data,
        // so the change does not reach it.
        data.manhattanDistance_d0 = enemy.distance;
        enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
        TakeRandomDirection_19438_1(frameInfo, ref enemy, controller, ref data);
    }
    

    private void Retreat_193FE_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // XOR 4 flips bit 2 of the direction toward the target, e.g. 1 becomes 5 and 6 becomes 2.
        // Unlike modes 2 to 4, he walks directly without the re-plan check.
        var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy,
            ref data);
    
        //loc_19402
        enemy.movingDinrection = (int)((uint)direction ^ 4);
        UpdateMovementWithWalkAnimation_19452_8(frameInfo, ref enemy, controller, ref data);
    }

    //19414
    private void Approach_19414_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // enemy.distance serves as a turn offset here, wrapped with & 7. Direction 6 with distance
        // 3 gives 9 & 7 = 1.
        var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy,
            ref data);
    
        //loc_1941E
        enemy.movingDinrection = ((int)direction + enemy.distance)&7;
        UpdateMovementWithWalkAnimation_19452_8(frameInfo, ref enemy, controller, ref data);
    }

    //1934C
    private void SetEnemyMode5AndRepeat_1934C_7(IUpdateFrameControllableInfo frameInfo,
        ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {

        // After SetEnemyMode_5, distances are measured again with the argument false, and the
        // action for whatever mode is now set runs in the same frame.
        ref var game = ref frameInfo.EditableGameState;
        controller.SetEnemyMode_5(ref game, ref enemy);
        controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
        ExecuteEnemyAction_19326(frameInfo, ref enemy, controller, ref data);
    }


    //19452
    private void UpdateMovementWithWalkAnimation_19452_8(IUpdateFrameControllableInfo frameInfo,
        ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {

        // 19452
        controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
        // The inertia step with the value 4 comes first, then the shared countdown that leads to
        // CheckArea_1952E once the timer goes negative.
        SubtractTimerAndCheckArea_193C6(frameInfo, ref enemy, controller);
    }

    //19460
    private void loc_19460_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // This is mode 9. It waits out modeTimer, then moves to mode 10 with a timer from
        // MinTimerMode_6_FC, starts the spread animation with objectMode 24 and queues sound SE50.
        ref var game = ref frameInfo.EditableGameState;
        ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
        // The countdown comes first. With modeTimer 3 it returns on three frames and acts on the
        // fourth, when the value drops to -1.
        if (--enemy.modeTimer >= 0) return;
        //loc_19490
        enemy.mode++;
        enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, 
            enemy.MinTimerMode_6_FC,enemy.MinTimerMode_6_FC);
        subItem.objectMode = 24;
        subItem.SetAnimation(AnimationId.i50_SpreadAnimation);
        //19478
        int enemyId = subItem.objectIndex;
        // objectIndex is copied into an int because a ref local cannot be captured by the
        // scheduled lambda.
        frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50",
            AudioEffect.Channel.sfxBgm), 0);
    }    

    //194A0
    private void loc_194A0_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // This is mode 10. If the target drifts more than 7 away vertically he re-plans. Past 56
        // horizontally he runs mode 11's countdown instead. Otherwise the spread start repeats
        // when his timer expires.
        ref var game = ref frameInfo.EditableGameState;
        if (data.distance_d2_d3.y > 7)
            CheckArea_1952E(frameInfo, ref enemy, controller);
        else if (data.distance_d2_d3.x > 56)
        {
            //19500
            loc_194EE_B(frameInfo, ref enemy, controller, ref data);
        }
        else
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            // This is the same countdown and spread start as mode 9, but the new timer comes from
            // RandomTimerMode_6_FD, and mode++ moves 10 to 11.
            if (--enemy.modeTimer >= 0) return;
            //loc_19490
            enemy.mode++;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, 
                enemy.RandomTimerMode_6_FD,enemy.RandomTimerMode_6_FD);
            subItem.objectMode = 24;
            subItem.SetAnimation(AnimationId.i50_SpreadAnimation);
            //19478
            int enemyId = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50",
                AudioEffect.Channel.sfxBgm), 0);
        }
        
    }

    //194EE
    private void loc_194EE_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
        // Too far for the spread punches: once the timer runs out he leaps in with the jumping
        // knee, which grabs at the end when close enough.
        if (--enemy.modeTimer >= 0) return;
        // Mode 0 with timer 0 means that, once this controller runs mode 0 again, the first idle
        // frame drops the timer to -1 and re-plans at once.
        enemy.mode = 0;
        enemy.modeTimer = 0;
        subItem.objectMode = 0x22;
        subItem.SetAnimation(AnimationId.i56_MrXPunchAnimation);
        int enemyId = subItem.objectIndex;
        frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50",
            AudioEffect.Channel.sfxBgm), 0);
    }

    private void SubtractTimerAndCheckArea_193C6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller)
    {
        // The test is strictly below zero, so a timer of 0 still triggers on this call, because
        // the decrement gives -1.
        if (--enemy.modeTimer < 0)
            CheckArea_1952E(frameInfo, ref enemy, controller);    
    }

    private void CheckArea_1952E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref var game = ref frameInfo.EditableGameState;
        // CheckArea_1952E builds fresh data instead of reusing the caller's, so a field
        // overwritten by an action does not affect this choice.
        EnemyController.CheckDistanceData data = default;
        if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data))
        {
            // With no target found he returns to mode 0.
            controller.SetEnemyMode_0(ref game, ref enemy);
            return;
        }
        //1956E
        if (data.manhattanDistance_d0 > 184)
            controller.SetEnemyMode_6(ref game, ref enemy);
        else if (data.manhattanDistance_d0 < 16)
        {
            //19638
            loc_19638(frameInfo, ref enemy, controller, ref data);
        }
        else//1958E
        {
            // Manhattan distance sets the bands. Over 184 sets mode 6, under 16 goes to the
            // punch-or-mode-3 roll, and 16 to 184 reaches this check; for example, 100 ends up
            // here.
            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, checkTargetVulnerable);
            void checkTargetVulnerable(ref GameModel game, ref ItemModel item)
                => isTargetVulnerable = item.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
        
            // A target more than 7 away vertically, or one that is not vulnerable, gets a random
            // mode. Otherwise under 88 horizontally picks a close attack, and 88 or more sets the
            // fast walk of mode 8.
            if(data.distance_d2_d3.y>7||!isTargetVulnerable)
                controller.SetRandomEnemyMode(ref game, ref enemy);
            else//195A6
            {
                if (data.distance_d2_d3.x < 88)
                    loc_195A6(frameInfo, ref enemy, controller, ref data);
                else
                {
                    //195FC
                    enemy.mode = 8;
                    // Speed 16 is faster than the 12 used for the fallback walk when targets are
                    // inactive.
                    enemy.movementSpeed = 16;
                    // num ends as 0 or 4. It is 2 when the target is above, but within 1
                    // vertically it becomes globalTimer & 2 instead, and then it is doubled. For
                    // example, globalTimer 6 gives 2, which doubles to 4.
                    int num = 0;
                    if (data.isTargetAbove_d1_1)
                        num = 2;
                    if (data.distance_d2_d3.y <= 1)
                        num = game.globalTimer & 2;
                    num += num;
                    enemy.movingDinrection = num;
                    // This timer sets how long the fast walk lasts before the countdown re-plans.
                    enemy.modeTimer = EnemyController.GetRandomValue_2(ref game, 15, 20);
                }
            }
        }
    }

    //195A6
    private void loc_195A6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // This is the close-range choice for an aligned, vulnerable target under 88 horizontally.
        // A block is tried first, then a catch of an airborne target, then horizontal bands: 79 to
        // 87 roll for a punch, 53 to 78 start mode 11, and 0 to 52 start mode 9. For example, x 60
        // sets mode 11.
        ref var game = ref frameInfo.EditableGameState;
        ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
        

        // Copied for the audio lambda, which cannot capture the ref local.
        int enemyId = subItem.objectIndex;

        // A block needs three things: the target facing the other way, a random low byte below
        // MinTimerMode_7_FE, and the target's next animation id at 48 or above. A field value of 0
        // never passes the roll.
        if (data.isTargetFacingOppositeDirection_d1_2 && ((game.ScrambleNumber() & 0xFF) < enemy.MinTimerMode_7_FE))
        {
            bool isTargetAttacking = false;
            void checkTargetAttacking(ref GameModel game, ref SubItemModel subItem)
                => isTargetAttacking = subItem.nextAnimationId >= (int)AnimationId.i48_SpinKnuckleLaunchAnimation /*actually 48 or more*/;

            game.ActOnSubItem(enemy.homingTargetId, checkTargetAttacking);
            if (isTargetAttacking)
            {
                Block_1965E(frameInfo, ref enemy, controller, ref data);
                return;
            }
        }
        //195B6    
        bool isTargetInTheAir = false;
        game.ActOnItem(enemy.homingTargetId, checkTargetInTheAir);
        void checkTargetInTheAir(ref GameModel game, ref ItemModel item)
            => isTargetInTheAir = item.velocity3.y != 0;
        // A nonzero velocity3.y counts as airborne, and the catch takes priority over every
        // horizontal band below.
        if (isTargetInTheAir)
        {
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.objectMode = 32;
            subItem.SetAnimation(AnimationId.i54_CatchJumpingEnemyAnimation);
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50",
                AudioEffect.Channel.sfxBgm)
                , 0);
        }
        else if (data.distance_d2_d3.x > 78)
        {
            //19638
            loc_19638(frameInfo, ref enemy, controller, ref data);
        }
        else //195E2
        {
            if (data.distance_d2_d3.x > 52)
            {
                // Mode 11 waits on RandomTimerMode_6_FD and mode 9 on MinTimerMode_6_FC, the same
                // fields the spread sequence uses for its next step.
                enemy.mode = 0xB;
                enemy.modeTimer = EnemyController.GetRandomValue_1(ref game,
                    enemy.RandomTimerMode_6_FD, enemy.RandomTimerMode_6_FD);
            }
            else
            {
                enemy.mode = 0x9;
                enemy.modeTimer = EnemyController.GetRandomValue_1(ref game,
                    enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
            }
        }
    }

    //19638
    private void loc_19638(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref var game = ref frameInfo.EditableGameState;
        ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
        // A roll above RandomTimerMode_7_FF sends him to mode 3; otherwise he punches. A field of
        // 255 always punches, and 0 punches only on a roll of 0.
        if ((game.ScrambleNumber() & 0xFF) > enemy.RandomTimerMode_7_FF)
            controller.SetEnemyMode_3(ref game, ref enemy);
        else//19660
        {
            // The punch leaves enemy.mode as it was; only the object mode and animation switch.
            subItem.objectMode = 0x22;
            subItem.SetAnimation(AnimationId.i56_MrXPunchAnimation);
        }
    }

    private void Block_1965E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
        EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref var game = ref frameInfo.EditableGameState;
        ref var item = ref enemy.characterModel.itemModel;
        ref var subItem = ref item.subItemModel;
        // The flag, object mode 36 and the blocking animation are set together. velocity.x is the
        // only velocity component cleared, and enemy.mode is left unchanged.
        item.status5.SetFlag(ObjectStatus5.b0_IsBlocking, true);
        enemy.modeTimer = EnemyController.GetRandomValue_2(ref game,
            min: 10, random: 20);
        item.velocity.x = 0;
        subItem.SetAnimation(AnimationId.i6_BlockingAnimation);
        subItem.objectMode = 36;
    }
}
