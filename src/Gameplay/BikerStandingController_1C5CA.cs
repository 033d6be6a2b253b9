/*
 * Drives a standing biker enemy each frame as a mode machine: UpdateStandingMode refreshes his
 * flags, lets hit and grab handling take over first, measures the distance to the players and then
 * calls the handler that enemyActions holds at index enemy.mode. Movement handlers count
 * enemy.modeTimer down, and when it drops below zero they fall into CheckPickUpWeapon_1C836. That
 * method either picks up a ground weapon with item code 31 or passes to CheckArea_1C870, which
 * chooses the next mode from the distances. The attacks chain modes 9, 10 and 11, or start 11 or
 * 12 directly, and end in mode 7, which switches to mode 5 and runs it in the same frame. All
 * state lives in the EnemyModel passed by ref, so handlers write straight into the caller's enemy.
 */
using System.Runtime.CompilerServices;
using Sor2NewEra.Gameplay;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class BikerStandingController_1C5CA : IEnemyMoveController
    {
        /// <summary>
        /// Dispatch table indexed by enemy.mode, so its order is the mode numbering: moving an
        /// entry changes which behaviour a stored mode runs. Both dispatch sites log modes outside
        /// 0..12 as errors instead of calling anything.
        /// </summary>
        private static readonly EnemyController.EnemyActionMode[] enemyActions = new EnemyController.EnemyActionMode[]
        {
            StayIdle_1C672_0,
            // index = 1
            TakeRandomDirection_1C6F0_1,
            // index = 2
            ChasePlayer_1C6E2_2,
            // index = 3
            KeepSafeDistance_1C69A_3,
            // index = 4
            CircleAround_1C688_4,
            // index = 5
            Retreat_1C6B6_5,
            // index = 6
            Approach_1C6CC_6,
            // index = 7
            SetEnemyMode5AndRepeat_1C614_7,
            // index = 8
            loc_1C718_8,
            // index = 9
            SoftPunch1_1C726_9,
            // index = 10
            SoftPunch2_1C766_A,
            // index = 11
            HardPunch_1C7B4_B,
            // index = 12
            PipeAttack_1C7F4_C
        };

        /// <summary>
        /// Per-frame entry. Hit and grab handling runs before any AI, so a reaction to damage
        /// overrides the mode. When no player is found, the inactive path replaces the normal
        /// dispatch for this frame.
        /// </summary>
        public static void UpdateStandingMode(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var gameState = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;
            ref var itemModel = ref characterModel.itemModel;
            // These flags are reset every frame before dispatch, so values left by the previous
            // frame's handler do not carry over; vertical speed is also zeroed, so none of it
            // reaches the standing movement.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
            itemModel.velocity3.y = 0;
            if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel))
                return;
            // Filled by CheckDistanceToPlayers, then passed by ref into the mode handler, which
            // reads the distances and direction flags from it.
            EnemyController.CheckDistanceData data = default;
            if (!controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data))
            {
                OnAllPlayersInactive_1C622(frameInfo, ref enemy, controller);
                return;
            }

            // Facing is turned toward the target before any handler runs, so animations started by
            // a handler begin already facing it.
            controller.UpdateOrientation(ref gameState, ref enemy, data.isTargetToTheRight_d1_0);
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
                return;
            }

            Debug.LogError($"Invalid Biker enemy mode {enemy.mode}");
        }

        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            UpdateStandingMode(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Runs when the normal distance check finds no player. A second check with the extra false
        /// argument can still find a target. In that case he faces it, sets the timer to 2 and
        /// walks toward a distance of 80 at speed 12, or idles when no usable direction results.
        /// </summary>
        private static void OnAllPlayersInactive_1C622(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var gameState = ref frameInfo.EditableGameState;
            EnemyController.CheckDistanceData data = default;
            if (controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false))
            {
                controller.UpdateOrientation(ref gameState, ref enemy, data.isTargetToTheRight_d1_0);
                enemy.modeTimer = 2;
                if (controller.CheckDirectionToReachDistance(ref gameState, ref enemy, ref data, 80,
                        out var direction) && direction != Direction.Invalid)
                {
                    enemy.movingDinrection = (int)direction;
                    enemy.movementSpeed = 12;
                    UpdateMovementWithWalkAnimation_1C718(frameInfo, ref enemy, controller);
                    return;
                }

                StayIdle_1C672_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // With no target at all, a timer of exactly 1 or a mode other than 0 or 1 hands the
            // choice to the controller's inactivity setter; otherwise mode 0 idles and mode 1
            // keeps walking. Example: mode 5 here always goes to the setter.
            if (enemy.modeTimer == 1 || (enemy.mode != 0 && enemy.mode != 1))
            {
                controller.SetInactivityEnemyMode_0_Or_1(ref gameState, ref enemy);
                return;
            }

            if (enemy.mode == 0)
            {
                StayIdle_1C672_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            if (enemy.mode != 1)
            {
                return;
            }

            UpdateMovementWithWalkAnimation_1C718(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Walk step shared by several modes: applies movement with inertia argument 2, then counts
        /// the mode timer down like the idle step does.
        /// </summary>
        private static void UpdateMovementWithWalkAnimation_1C718(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 2);
            SubtractTimerAndCheckArea_1C67E(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Timer rule for the moving and idle modes: decrement, and re-decide through the weapon
        /// check only once the timer is below zero. Example: modeTimer 2 becomes 1, then 0, then -1
        /// on the third call, which triggers the decision.
        /// </summary>
        private static void SubtractTimerAndCheckArea_1C67E(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            enemy.modeTimer--;
            if (enemy.modeTimer < 0)
                CheckPickUpWeapon_1C836(frameInfo, ref enemy, controller);
        }
        
        /// <summary>
        /// Mode 0: plays the standing animation and counts the timer down.
        /// </summary>
        private static void StayIdle_1C672_0(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
            SubtractTimerAndCheckArea_1C67E(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 1, also the final step of modes 2 to 4. The target's flags are copied into locals
        /// inside the ActOnItem callback because the callback's ref parameters cannot be captured.
        /// A grabbed target switches to mode 2. A vulnerable target close enough forces an
        /// immediate decision without waiting for the timer. Otherwise he keeps moving on his
        /// current direction.
        /// </summary>
        private static void TakeRandomDirection_1C6F0_1(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var gameState = ref frameInfo.EditableGameState;
            var isTargetGrabbed = false;
            var isTargetVulnerable = false;
            gameState.ActOnItem(enemy.homingTargetId,
                (ref GameModel game, ref ItemModel targettedItem) =>
                {
                    isTargetGrabbed =
                        targettedItem.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
                    isTargetVulnerable =
                        targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                });
            if (isTargetGrabbed)
            {
                controller.SetEnemyMode_2(ref gameState, ref enemy);
                return;
            }

            // Example: a vulnerable target at x 50, y 5 skips the timer and goes straight to the
            // decision; x 56 does not, because that bound is strict.
            if (isTargetVulnerable && data.distance_d2_d3.y <= 7 && data.distance_d2_d3.x < 56)
            {
                CheckPickUpWeapon_1C836(frameInfo, ref enemy, controller);
                return;
            }

            controller.UpdateEnemyMoveInertia(ref gameState, ref enemy, 2);
            SubtractTimerAndCheckArea_1C67E(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 2: points the move direction at the target, then shares mode 1's checks and
        /// movement.
        /// </summary>
        private static void ChasePlayer_1C6E2_2(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            enemy.movingDinrection = (int)controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            TakeRandomDirection_1C6F0_1(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 3: enemy.distance is the wanted distance to the target. When no direction to reach
        /// it results (the call returns false or gives Invalid), he idles instead of moving.
        /// </summary>
        private static void KeepSafeDistance_1C69A_3(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data,
                    enemy.distance, out var direction) || direction == Direction.Invalid)
            {
                StayIdle_1C672_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_1C6F0_1(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 4: enemy.distance is written into data.manhattanDistance_d0 before asking for a
        /// circling direction, so the circling call receives it in place of the measured distance.
        /// The change stays in data for the rest of this frame's handling.
        /// </summary>
        private static void CircleAround_1C688_4(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            data.manhattanDistance_d0 = enemy.distance;
            enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            TakeRandomDirection_1C6F0_1(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 5: takes the direction toward the target with bit value 4 toggled; for the 0..7
        /// values used here, 2 becomes 6 and 5 becomes 1. It then uses the walk step without mode
        /// 1's target checks.
        /// </summary>
        private static void Retreat_1C6B6_5(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            enemy.movingDinrection = (int)controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data) ^ 4;
            UpdateMovementWithWalkAnimation_1C718(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 6: + binds tighter than &amp;, so the result is (direction toward target +
        /// enemy.distance) &amp; 7, which wraps into 0..7. Example: direction 6 with distance 3
        /// gives 9 &amp; 7 = 1.
        /// </summary>
        private static void Approach_1C6CC_6(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            enemy.movingDinrection = (int)controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data) + enemy.distance & 7;
            UpdateMovementWithWalkAnimation_1C718(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 7, set after the hard punch and the pipe attack. The controller sets mode 5, the
        /// distances are measured again, and the new mode's handler runs in the same frame, so no
        /// frame is spent in mode 7. The measurement's return value is ignored; data keeps whatever
        /// it filled.
        /// </summary>
        private static void SetEnemyMode5AndRepeat_1C614_7(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var gameState = ref frameInfo.EditableGameState;
            controller.SetEnemyMode_5(ref gameState, ref enemy);
            controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false);
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
                return;
            }

            Debug.LogError($"Invalid Biker enemy mode {enemy.mode}");
        }

        /// <summary>
        /// Mode 8: plain walking on the direction and speed set by Loc_1C8DE until the timer runs
        /// out.
        /// </summary>
        private static void loc_1C718_8(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            UpdateMovementWithWalkAnimation_1C718(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 9, first soft punch: waits out the wind-up timer, then moves to mode 10 with a
        /// fresh FC-based timer, sets object mode 22, starts the punch animation and schedules its
        /// sound. Unlike modes 10 to 12, it does not check that the target is still in reach.
        /// </summary>
        private static void SoftPunch1_1C726_9(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var gameState = ref frameInfo.EditableGameState;
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            enemy.modeTimer--;
            if (enemy.modeTimer >= 0)
                return;
            enemy.mode++;
            RandomizeEnemyTimer_FC(ref gameState, ref enemy);
            subItemModel.objectMode = 22;
            subItemModel.SetAnimation(AnimationId.i38_SoftPunch_1);
            // The object index is copied to a local because the scheduled callback cannot capture
            // the ref local subItemModel.
            var enemyId = subItemModel.objectIndex;

            frameInfo.Schedule(() =>
            {
                return new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50",
                    AudioEffect.Channel.sfxBgm);
            });
        }

        /// <summary>
        /// Mode 10, second soft punch: when the target leaves reach, it drops into a new decision.
        /// Otherwise, after the timer runs out, it moves to mode 11 with an FD-based timer and
        /// replays the first soft punch animation and sound.
        /// </summary>
        private static void SoftPunch2_1C766_A(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var gameState = ref frameInfo.EditableGameState;
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // Example: x 45 or y 8 stops the combo, while x 44 with y 7 still counts as in reach.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 44)
            {
                CheckPickUpWeapon_1C836(frameInfo, ref enemy, controller);
                return;
            }

            enemy.modeTimer--;
            if (enemy.modeTimer >= 0)
                return;
            enemy.mode++;
            RandomizeEnemyTimer_FD(ref gameState, ref enemy);
            subItemModel.objectMode = 22;
            subItemModel.SetAnimation(AnimationId.i38_SoftPunch_1);
            var enemyId = subItemModel.objectIndex;

            frameInfo.Schedule(() =>
            {
                return new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50",
                    AudioEffect.Channel.sfxBgm);
            });
        }

        /// <summary>
        /// Decision point, reached when a timer runs out or a target check fails. An unarmed biker
        /// first looks for a ground weapon and picks it up only if its CodeId is 31. Any other
        /// result, including no weapon (a negative index), leads to CheckArea_1C870, as does
        /// already holding a weapon.
        /// </summary>
        static void CheckPickUpWeapon_1C836(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;
            ref var itemModel = ref characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            if (itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
            {
                CheckArea_1C870(frameInfo, ref enemy, controller);
            }
            else
            {
                var groundWeaponToPickUp =
                    controller.GetGroundWeaponToPickUp_F736(ref game, ref characterModel);
                if (groundWeaponToPickUp < 0)
                {
                    CheckArea_1C870(frameInfo, ref enemy, controller);
                }
                else
                {
                    // The value stays -1 if the callback does not run, which then fails the 31
                    // test.
                    var itemCodeId = -1;
                    game.ActOnSubItem(groundWeaponToPickUp,
                        (ref GameModel _, ref SubItemModel subItem) => { itemCodeId = subItem.CodeId; });
                    if (itemCodeId != 31)
                    {
                        CheckArea_1C870(frameInfo, ref enemy, controller);
                    }
                    else
                    {
                        // After the pick-up he is left in mode 0 with timer 0, object mode 70 and
                        // the pick-up animation; in mode 0 the next countdown goes below zero and
                        // decides again.
                        controller.PickUpWeapon_F7AC(frameInfo, ref characterModel, groundWeaponToPickUp);
                        enemy.mode = 0;
                        enemy.modeTimer = 0;
                        subItemModel.objectMode = 70;
                        subItemModel.SetAnimation(AnimationId.i20_PickUpItemOnTheGround);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the next mode from fresh distances, tested in order. No player gives mode 0,
        /// being grabbed gives SetEnemyMode_2, and a manhattan distance over 184 gives
        /// SetEnemyMode_6. Under 26 it tries a grab. Otherwise an attack is chosen only for a
        /// vulnerable target within 7 vertically, and every other case gets a random mode from the
        /// controller.
        /// </summary>
        static void CheckArea_1C870(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var itemModel = ref enemy.characterModel.itemModel;
            EnemyController.CheckDistanceData data = default;
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data))
            {
                controller.SetEnemyMode_0(ref game, ref enemy);
            }
            else if (FlagUtilities.HasFlag(itemModel.status1, ObjectStatus1.b4_IsBeingGrabbed))
            {
                controller.SetEnemyMode_2(ref game, ref enemy);
            }
            else if (data.manhattanDistance_d0 > 184)
            {
                controller.SetEnemyMode_6(ref game, ref enemy);
            }
            else if (data.manhattanDistance_d0 < 26)
            {
                CheckStormGrab_1C966(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                var isTargetVulnerable = false;
                game.ActOnCharacter(enemy.homingTargetId, (ref GameModel _, ref CharacterModel target) =>
                {
                    isTargetVulnerable = target.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                });
                
                if (isTargetVulnerable && data.distance_d2_d3.y <= 7)
                {
                    // Reach bands. Armed, a target up to x 75 starts mode 12. Unarmed, up to 44
                    // starts mode 9 (the full combo) and 45 to 56 starts mode 11 directly. Farther
                    // targets make him walk in through mode 8. Example: unarmed at x 50 goes
                    // straight to the hard punch.
                    if (itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
                    {
                        if (data.distance_d2_d3.x <= 75)
                            Loc_1C946(frameInfo, ref enemy);
                        else
                            Loc_1C8DE(frameInfo, ref enemy, controller, ref data);
                    }
                    else if (data.distance_d2_d3.x <= 44)
                    {
                        Loc_1C912(frameInfo, ref enemy);
                    }
                    else if (data.distance_d2_d3.x <= 56)
                    {
                        Loc_1C92C(frameInfo, ref enemy);
                    }
                    else
                    {
                        Loc_1C8DE(frameInfo, ref enemy, controller, ref data);
                    }
                }
                else
                {
                    controller.SetRandomEnemyMode(ref game, ref enemy);
                }
            }
        }

        /// <summary>
        /// Setters for the attack modes: mode 9 takes the FC-based timer, while modes 11 and 12
        /// take the FD-based one.
        /// </summary>
        private static void Loc_1C912(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            enemy.mode = 9;
            RandomizeEnemyTimer_FC(ref frameInfo.EditableGameState, ref enemy);
        }

        private static void Loc_1C92C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            enemy.mode = 11;
            RandomizeEnemyTimer_FD(ref frameInfo.EditableGameState, ref enemy);
        }

        private static void Loc_1C946(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            enemy.mode = 12;
            RandomizeEnemyTimer_FD(ref frameInfo.EditableGameState, ref enemy);
        }

        /// <summary>
        /// FC and FD differ only in which EnemyModel field supplies the base that both the fixed
        /// part and the GetRandomValue_1 argument use.
        /// </summary>
        static void RandomizeEnemyTimer_FC(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.modeTimer = enemy.MinTimerMode_6_FC + game.GetRandomValue_1(enemy.MinTimerMode_6_FC);
        }

        static void RandomizeEnemyTimer_FD(ref GameModel game, ref EnemyModel enemy)
        {
            enemy.modeTimer = enemy.RandomTimerMode_6_FD + game.GetRandomValue_1(enemy.RandomTimerMode_6_FD);
        }

        /// <summary>
        /// Mode 8 setup: speed 16 and a timer from GetRandomValue_2 with 15 and 20. The direction
        /// comes out as 0 or 4. It starts as 2 when the target is above, is replaced by globalTimer
        /// &amp; 2 when the vertical distance is at most 1, and is then doubled. Example: y 1 and
        /// globalTimer 7 give 7 &amp; 2 = 2, doubled to 4.
        /// </summary>
        private static void Loc_1C8DE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            enemy.mode = 8;
            enemy.movementSpeed = 16;
            var num = data.isTargetAbove_d1_1 ? 2 : 0;
            if (data.distance_d2_d3.y <= 1)
                num = game.globalTimer & 2;
            num += num;
            enemy.movingDinrection = num;
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref game, 15, 20);
        }

        /// <summary>
        /// Runs when the manhattan distance is under 26. The callback copies the target's grab
        /// eligibility out to a local. An ineligible target sends him to mode 5 instead, and so
        /// does, with improvements on, a target whose animation id is 74 or 75 (id / 2 == 37)
        /// before frame progress 20.
        /// </summary>
        private static void CheckStormGrab_1C966(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var characterModel = ref enemy.characterModel;
            ref var itemModel = ref characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            ref var gameState = ref frameInfo.EditableGameState;
            var jumpTo_Loc_1C960 = false;
            gameState.ActOnCharacter(enemy.homingTargetId,
                (ref GameModel _, ref CharacterModel target) =>
                {
                    ref var itemModel1 = ref target.itemModel;
                    // With improvements on, a target whose invincibility timer is above 0 also
                    // cannot be grabbed.
                    var canBeGrabbed = itemModel1.status1.HasFlag(ObjectStatus1.b7_Vulnerable) &&
                        !itemModel1.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed) &&
                        !itemModel1.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) && itemModel1.velocity3.y == 0 &&
                        (!GameSessionConfiguration.data.hasImprovements || itemModel1.invincibilityTimer <= 0);
                    jumpTo_Loc_1C960 = !canBeGrabbed ||
                                       (GameSessionConfiguration.data.hasImprovements &&
                                        itemModel1.subItemModel.currentAnimationId / 2 == 37 &&
                                        itemModel1.subItemModel.currentAnimationFrameProgress < 20);
                });
            // Even when the grab is allowed, it happens only when the low byte of ScrambleNumber
            // is below MinTimerMode_7_FE; otherwise he gets a random mode. Example: with 64 stored
            // there, only low bytes 0 to 63 lead to the grab.
            if (jumpTo_Loc_1C960)
            {
                controller.SetEnemyMode_5(ref gameState, ref enemy);
            }
            else if ((gameState.ScrambleNumber() & 255) >= enemy.MinTimerMode_7_FE)
            {
                controller.SetRandomEnemyMode(ref gameState, ref enemy);
            }
            else
            {
                // Facing and object index are read into locals before the callback because ref
                // locals cannot be captured. The target copies this facing and also records it as
                // the side it was hit from.
                var isFacingRight = subItemModel.IsFacingRight;
                // Both characters are linked: he records the target as the one he attacks and
                // clears his attacker id, while the target gets him as attacker and -1 as
                // attacked.
                FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing, true);
                characterModel.attackedCharacterId = enemy.homingTargetId;
                characterModel.attackerCharacterId = -1;
                var attacker = subItemModel.objectIndex;
                gameState.ActOnCharacter(enemy.homingTargetId,
                    (ref GameModel _, ref CharacterModel target) =>
                    {
                        ref var itemModel1 = ref target.itemModel;
                        ref var subItemModel1 = ref itemModel1.subItemModel;
                        FlagUtilities.SetFlag(ref itemModel1.status1, ObjectStatus1.b0_WasHitFromRight, isFacingRight);
                        FlagUtilities.SetFlag(ref itemModel1.status1, ObjectStatus1.b4_IsBeingGrabbed, true);
                        target.attackerCharacterId = attacker;
                        target.attackedCharacterId = -1;
                        subItemModel1.SetAnimation(AnimationId.iE_BeingBackGrabbed);
                        subItemModel1.IsFacingRight = isFacingRight;
                        subItemModel1.objectMode = (int)ObjectMode.x0E_BeingGrabbed;
                    });
                // Timer 60 and mode 0 are set, then CheckGrab is called with the link already in
                // place on both sides.
                enemy.modeTimer = 60;
                enemy.mode = 0;
                controller.CheckGrab(frameInfo, ref characterModel);
            }
        }

        /// <summary>
        /// Mode 11: after the wind-up a hard punch (object mode 22) for a target still within 56,
        /// then mode 7, which retreats. A target out of reach makes him decide again.
        /// </summary>
        private static void HardPunch_1C7B4_B(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // 56 is the same bound CheckArea_1C870 used to choose mode 11, so a target that has
            // not moved stays in reach.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 56)
            {
                CheckPickUpWeapon_1C836(frameInfo, ref enemy, controller);
                return;
            }

            enemy.modeTimer--;
            if (enemy.modeTimer >= 0)
                return;
            enemy.mode = 7;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 22;
            subItemModel.SetAnimation(AnimationId.i3C_ThirdPunch);
            var enemyId = subItemModel.objectIndex;

            frameInfo.Schedule(() =>
            {
                return new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51",
                    AudioEffect.Channel.sfxBgm);
            });
        }

        /// <summary>
        /// Mode 12, armed: after the wind-up a swing of the pipe (object mode 22) for a target
        /// still within 75, then mode 7, which retreats.
        /// </summary>
        private static void PipeAttack_1C7F4_C(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // 75 matches the armed reach in CheckArea_1C870.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 75)
            {
                CheckPickUpWeapon_1C836(frameInfo, ref enemy, controller);
                return;
            }

            enemy.modeTimer--;
            if (enemy.modeTimer >= 0)
                return;
            enemy.mode = 7;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 22;
            subItemModel.SetAnimation(AnimationId.i3E_ComboEndA);
            var enemyId = subItemModel.objectIndex;

            // Unlike the punch sounds, this one goes on the sfx channel.
            frameInfo.Schedule(() =>
            {
                return new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE3",
                    AudioEffect.Channel.sfx);
            });
        }
    }
}
