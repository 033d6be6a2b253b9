/*
 * Drives a standing enemy's AI one frame at a time. UpdateMove marks the enemy vulnerable and
 * grounded, lets the shared controller handle hits and grabs first, measures the distance to
 * players, turns the enemy toward its target and runs the action stored at index enemy.mode of the
 * table built in the constructor. Idle and walking actions count down modeTimer; when it runs out
 * they call CheckArea, which measures again and chooses a grab attempt, a slide, a back attack, a
 * timed walk, a random mode or a set mode. The chosen path writes mode, modeTimer,
 * movingDinrection and movementSpeed into the enemy, and the table reads them on later frames.
 */
using Sor2NewEra;
using System.Diagnostics;

namespace Sor2NewEra.Gameplay
{
    public partial class SignalStandingController : IEnemyMoveController
    {
        /// <summary>
        /// Indexed by enemy.mode, so the order of the entries fixes which number means which
        /// action; the numeric suffix in each name matches its index.
        /// </summary>
        private readonly EnemyController.EnemyActionMode[] enemyActions;
        
        public SignalStandingController()
        {
            enemyActions = new EnemyController.EnemyActionMode[]
            {
                StayIdle_0,
                TakeRandomDirection_1,
                ChasePlayer_2,
                KeepSafeDistance_3,
                CircleAround_4,
                Retreat_5,
                Approach_6,
                SetEnemyMode5AndRepeat_7,
                PerformBackFacingKnockAttack_8,
                UpdateMovementWithWalkAnimation_9
            };
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;

            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            
            // Signals are always vulnerable
            bool is_vulnerable = true;
            // Forced on every frame this controller runs, including after ThrowTarget has cleared
            // it.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, is_vulnerable);
    
            // clear y velocity
            item.velocity3.y = 0;

            // Hit and grab handling takes priority; when the shared controller reports it handled
            // something, no AI action runs this frame.
            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            EnemyController.CheckDistanceData distanceData = default;
            
            // Called with the last argument true; when it finds no player, the inactive branch
            // takes over and the mode table is not used.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, true))
            {
                OnAllPlayersInactive(frameInfo, ref enemy, controller);
                return;
            }
            
            // Turning happens before dispatch, so every action starts with the enemy already
            // facing the target's side.
            controller.UpdateOrientation(ref game, ref enemy, distanceData.isTargetToTheRight_d1_0);
            
            // A mode outside 0-9 only logs an error, and the enemy does nothing else this frame.
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref distanceData);
            }
            else
            {
                UnityEngine.Debug.LogError($"Invalid Signal enemy mode {enemy.mode}");
            }
        }

        /// <summary>
        /// Runs when the check in UpdateMove finds no player. It repeats the check with the last
        /// argument false; if that finds a player, the enemy faces it and walks toward a spot 120
        /// away at speed 12, or idles when no direction comes back.
        /// </summary>
        private void OnAllPlayersInactive(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;

            EnemyController.CheckDistanceData distanceData = default;
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, false))
            {
                controller.UpdateOrientation(ref game, ref enemy, distanceData.isTargetToTheRight_d1_0);
                // Reset to 2 on every such frame, and the idle or walk step below lowers it to 1,
                // so the countdown never goes negative here and CheckArea is not reached; the 1
                // left behind makes the fallback below pick a new inactivity mode once this branch
                // stops applying.
                enemy.modeTimer = 2;

                Direction movingDirection;
                if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref distanceData, 120, out movingDirection) || movingDirection == Direction.Invalid)
                {
                    StayIdle_0(frameInfo, ref enemy, controller, ref distanceData);
                    return;
                }
                
                enemy.movingDinrection = (int)movingDirection;
                enemy.movementSpeed = 12;
                UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref distanceData);
                return;
            }
            
            // An idle or walking enemy stays in that state unless modeTimer is exactly 1, for
            // example after a frame spent in the branch above; in that case, or for any mode other
            // than 0 or 1, a fresh inactivity mode is set.
            if (enemy.modeTimer != 1)
            {
                if (enemy.mode == 0)
                {
                    StayIdle_0(frameInfo, ref enemy, controller, ref distanceData);
                    return;
                }
                
                if (enemy.mode == 1)
                {
                    UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref distanceData);
                    return;
                }
            }
            
            controller.SetInactivityEnemyMode_0_Or_1(ref game, ref enemy);
        }

        /// <summary>
        /// Mode 9, also the shared walking step: applies movement inertia with argument 4, then
        /// runs the countdown that may trigger a new decision.
        /// </summary>
        private void UpdateMovementWithWalkAnimation_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }
        
        private void SubtractTimerAndCheckArea(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Pre-decrement: a timer of 0 triggers CheckArea on this very call, and a timer of 3
            // on the fourth call.
            if (--enemy.modeTimer < 0)
            {
                CheckArea(frameInfo, ref enemy, controller);
            }
        }
        
        /// <summary>
        /// Ignores the caller's distance data and measures afresh, then tests thresholds in order.
        /// Example: manhattan 30, depth 3 and across 15 pass the 24, 160 and 7 tests, and being
        /// under 20 across the enemy goes to ThrowTarget.
        /// </summary>
        private void CheckArea(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;

            EnemyController.CheckDistanceData distanceData = default;
            
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, true))
            {
                controller.SetEnemyMode_0(ref game, ref enemy);
                return;
            }

            // A target this close gets a grab attempt, whatever its alignment or facing.
            if (distanceData.manhattanDistance_d0 < 24)
            {
                ThrowTarget(frameInfo, ref enemy, controller, ref distanceData);
                return;
            }

            if (distanceData.manhattanDistance_d0 > 160)
            {
                controller.SetEnemyMode_6(ref game, ref enemy);
                return;
            }
            
            // A depth gap over 7 rules out the grab and the later checks; ModifyAIData sets the
            // override values and picks a random mode.
            if (distanceData.distance_d2_d3.y > 7)
            {
                ModifyAIData(frameInfo, ref enemy, controller, ref distanceData);
                return;
            }

            if (distanceData.distance_d2_d3.x < 20)
            {
                ThrowTarget(frameInfo, ref enemy, controller, ref distanceData);
                return;
            }
            
            // At 20 or more across, a target not facing the opposite way gets mode 2, and one
            // facing the opposite way goes on to the vulnerability check in Loc_16752.
            if (!distanceData.isTargetFacingOppositeDirection_d1_2)
            {
                controller.SetEnemyMode_2(ref game, ref enemy);
                return;
            }
            
            Loc_16752(frameInfo, ref enemy, controller, ref distanceData);

        }

        /// <summary>
        /// Tries to grab the homing target. The grab is dropped in favour of Loc_16752 when the
        /// target is not vulnerable, is already grabbed or grabbing, or is off the ground. With
        /// improvements on, it is also dropped while the target is invincible, or while its
        /// animation id halved equals the defending id and its frame progress is under 20.
        /// </summary>
        private void ThrowTarget(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            
            ref var game = ref frameInfo.EditableGameState;
            
            // Set inside the callback, because a lambda cannot reach ref locals.
            bool jumpTo_Loc_16752 = false;
            
            game.ActOnCharacter(enemy.homingTargetId, (ref GameModel game, ref CharacterModel character) =>
            {
                ref var itemModel = ref character.itemModel;
                jumpTo_Loc_16752 =
                    !(itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable) &&
                      !itemModel.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed) &&
                      !itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) &&
                      itemModel.velocity3.y == 0) ||
                    (GameSessionConfiguration.data.hasImprovements && itemModel.invincibilityTimer > 0) ||
                    (GameSessionConfiguration.data.hasImprovements && itemModel.subItemModel.currentAnimationId / 2 == (int)AnimationId.i25_Defending && itemModel.subItemModel.currentAnimationFrameProgress < 20);
            });
            if (jumpTo_Loc_16752)
            {
                Loc_16752(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // The low byte of ScrambleNumber (0-255) must be below RandomTimerMode_6_FD for the
            // grab to go ahead; when that field is 0, every attempt ends in the timed walk of
            // Loc_16926.
            if ((game.ScrambleNumber() & 0xFF) >= enemy.RandomTimerMode_6_FD)
            {
                Loc_16926(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // Read before any change and captured by the callback below, which uses it to set the
            // side the target was hit from.
            bool is_facing_right = subItem.IsFacingRight;
            
            // Links both sides: the enemy records the target in attackedCharacterId, the target
            // records the enemy's object index in attackerCharacterId, and each clears its other
            // field to -1.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, true);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            character.attackedCharacterId = enemy.homingTargetId;
            character.attackerCharacterId = -1;

            // Copied into a local, because the callback cannot capture the ref local subItem.
            int attacker = subItem.objectIndex;

            GameModel.ActionOnCharacter action;
            
            game.ActOnCharacter(enemy.homingTargetId, action = (ref GameModel game, ref CharacterModel character
                ) =>
            {
                ref var item = ref character.itemModel;
                ref var sub_item = ref item.subItemModel;
                
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b0_WasHitFromRight, !is_facing_right);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, true);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
                
                character.attackerCharacterId = attacker;
                character.attackedCharacterId = -1;
            
                sub_item.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                sub_item.objectMode = ObjectMode.i0C_GrabbedForward;                
            });
            
            // Screen x of the enemy's whole-unit position (position shifted down 16 bits). Near
            // either edge the enemy's facing is forced, and the target moves 0x180000, that is 24
            // whole units, in the direction of the new facing.
            int targetPosX = game.cameraPosition.x + (item.position.x >> 16);
            
            {
                if (targetPosX <= 56)
                {
                    subItem.IsFacingRight = false;
                    game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
                    {
                        item.position.x -= 0x180000;
                    });
                }
                else if (targetPosX >= 264)
                {
                    subItem.IsFacingRight = true;
                    game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
                    {
                        item.position.x += 0x180000;
                    });
                }
            }

            // Read again after the edge adjustment, so the target ends up facing the opposite way
            // to the enemy's final facing.
            is_facing_right = subItem.IsFacingRight;

            game.ActOnSubItem(enemy.homingTargetId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                subItem.IsFacingRight = !is_facing_right;                
            });

            // Mode 0 and timer 14 are written before CheckGrab runs, so the shared grab check sees
            // the finished link.
            enemy.modeTimer = 14;
            enemy.mode = 0;
            
            controller.CheckGrab(frameInfo, ref character);
        }

        /// <summary>
        /// Writes one of two fixed sets of the five override values, chosen by whether the target
        /// faces the opposite way, then asks the shared controller for a random mode; the overrides
        /// are in place before that call.
        /// </summary>
        private void ModifyAIData(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            if (data.isTargetFacingOppositeDirection_d1_2)
            {
                enemy.override_aiData_E0 = 30;
                enemy.override_aiData_E1 = 2;
                enemy.override_aiData_E2 = 20;
                enemy.override_aiData_E3 = 40;
                enemy.override_aiData_E4 = 99;
            }
            else
            {
                enemy.override_aiData_E0 = 40;
                enemy.override_aiData_E1 = 5;
                enemy.override_aiData_E2 = 5;
                enemy.override_aiData_E3 = 30;
                enemy.override_aiData_E4 = 99;
            }

            controller.SetRandomEnemyMode(ref frameInfo.EditableGameState, ref enemy);
        }

        /// <summary>
        /// Branches on the target's vulnerable flag. A vulnerable target under 160 across leads to
        /// Loc_16792, a vulnerable target farther away leads to the timed walk of Loc_16926, and a
        /// target that is not vulnerable leads to ModifyAIData.
        /// </summary>
        private void Loc_16752(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            bool isTargetVulnerable = false;
            
            game.ActOnCharacter(enemy.homingTargetId, (ref GameModel game, ref CharacterModel targettedCharacter) =>
            {
                isTargetVulnerable = targettedCharacter.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            if (isTargetVulnerable)
            {
                if (data.distance_d2_d3.x < 160)
                {
                    Loc_16792(frameInfo, ref enemy, controller, ref data);
                    return;
                }

                Loc_16926(frameInfo, ref enemy, controller, ref data);
                return;
            }

            ModifyAIData(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Starts a timed walk in mode 9 at speed 8. The base direction is 2 when the target is
        /// above and 0 otherwise, or bit 1 of globalTimer (0 or 2) when the depth gap is at most 1;
        /// doubling turns either into 0 or 4. Directions wrap at 8 in this class, so 0 and 4 are
        /// opposite.
        /// </summary>
        private void Loc_16926(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            enemy.mode = 9;
            enemy.movementSpeed = 8;            

            int movingDirection = data.isTargetAbove_d1_1? 2: 0;
            if (data.distance_d2_d3.y <= 1)
            {
                movingDirection = (int)(game.globalTimer & 0x2);
            }
        
            movingDirection += movingDirection;
        
            enemy.movingDinrection = movingDirection;
            // The mode 9 walk counts this timer down before the next decision.
            enemy.modeTimer = 25 + game.GetRandomValue_2(20);
        }

        /// <summary>
        /// Chooses the attack against a vulnerable target. An airborne target gets a slide, or mode
        /// 4 when the enemy itself is off screen. A target whose next animation id is at least the
        /// jumping id, or one more than 50 across, gets the same screen check, then a random choice
        /// between the timed walk and the slide. Otherwise, if the low 16 bits of ScrambleNumber
        /// are below 0x3000 (12288 of 65536 values, 3/16 of the range), the back attack of mode 8
        /// starts; anything else goes to ModifyAIData.
        /// </summary>
        private void Loc_16792(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;
            
            bool isOpponentInTheAir = false;

            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
            {
                isOpponentInTheAir = item.velocity3.y != 0;
            });
            
            if (isOpponentInTheAir)
            {
                if (!EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item))
                {
                    controller.SetEnemyMode_4(ref game, ref enemy);
                    return;
                }
                Slide(frameInfo, ref enemy, controller, ref data);
                return;
            }

            bool isOpponentAttacking = false;
            
            game.ActOnSubItem(enemy.homingTargetId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                isOpponentAttacking = subItem.nextAnimationId >= (int)AnimationId.i30_Jumping;
            });
            
            if (isOpponentAttacking || data.distance_d2_d3.x > 50)
            {
                if (!EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item))
                {
                    controller.SetEnemyMode_4(ref game, ref enemy);
                    return;
                }
                
                // The walk is chosen when the low byte is at least MinTimerMode_6_FC, so a larger
                // field makes the slide more likely.
                if ((game.ScrambleNumber() & 0xFF) >= enemy.MinTimerMode_6_FC)
                {
                    Loc_16926(frameInfo, ref enemy, controller, ref data);
                    return;
                }

                Slide(frameInfo, ref enemy, controller, ref data);
                return;
            }

            if ((game.ScrambleNumber() & 0xFFFF) >= 0x3000)
            {
                ModifyAIData(frameInfo, ref enemy, controller, ref data);
                return;
            }

            enemy.mode = 8;
            // Mode 8 counts this timer down while the target stays in reach.
            enemy.modeTimer = enemy.MinTimerMode_7_FE + game.GetRandomValue_1(enemy.RandomTimerMode_7_FF);
        }

        /// <summary>
        /// Enemies with aggressiveness below 5 never slide and take the timed walk instead. Any
        /// other enemy returns to mode 0 with a zero timer, gets an x velocity of 0x40000 in the
        /// direction it faces, the sliding animation and the jumping-attack object mode, and a
        /// sound is scheduled.
        /// </summary>
        private void Slide(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            if (enemy.enemyAgressiveness < 5)
            {
                Loc_16926(frameInfo, ref enemy, controller, ref data);
                return;
            }

            enemy.mode = 0;
            enemy.modeTimer = 0;

            ref var item = ref enemy.characterModel.itemModel;
            ref var subitem = ref item.subItemModel;
            
            int directionSign = subitem.IsFacingRight? 1: -1;
            
            item.velocity.x = 0x40000 * directionSign;
            item.velocity.y = -0x2000 * directionSign;
            subitem.SetAnimation(AnimationId.i36_Sliding);
            subitem.objectMode = ObjectMode.i1E_AttackingJumping;

            // Copied out, because the scheduled lambda cannot capture the ref local.
            int objectIndex = subitem.objectIndex;
            frameInfo.Schedule((() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE20", AudioEffect.Channel.sfx, false)), 0);
        }
        
        /// <summary>
        /// Mode 0: clears velocity2 and shows the standing pose while the countdown runs, then
        /// decides again through CheckArea when the timer runs out.
        /// </summary>
        private void StayIdle_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var item = ref enemy.characterModel.itemModel;
            item.subItemModel.SetAnimation(AnimationId.i0_Standing);
            item.velocity2 = default;
            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Shared by modes 1 to 4 after they set a direction. While the target is not vulnerable,
        /// the enemy keeps walking. With a vulnerable target it decides again at once through
        /// CheckArea when across plus depth is under 22, or when the target faces the opposite way
        /// within 6 depth and under 160 across. Example: across 30, depth 4 and facing opposite
        /// gives CheckArea, while the same target facing the same way lets the walk go on.
        /// </summary>
        private void TakeRandomDirection_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            bool isTargetVulnerable = false;
            
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });
            
            if (!isTargetVulnerable)
            {
                UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
                return;
            }
            
            if (data.distance_d2_d3.x + data.distance_d2_d3.y < 22)
            {
                CheckArea(frameInfo, ref enemy, controller);
                return;
            }
            
            if (!data.isTargetFacingOppositeDirection_d1_2 || data.distance_d2_d3.y > 6 || data.distance_d2_d3.x >= 160)
            {
                UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
                return;
            }

            CheckArea(frameInfo, ref enemy, controller);
            
        }

        private void ChasePlayer_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            var targetDirection = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)targetDirection;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void KeepSafeDistance_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            Direction directionToReachDistance;
            
            // Heads toward the stored enemy.distance, and idles when no direction is found or the
            // result is Invalid.
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out directionToReachDistance) || directionToReachDistance == Direction.Invalid)
            {
                StayIdle_0(frameInfo, ref enemy, controller, ref data);
                return;
            }
            enemy.movingDinrection = (int)directionToReachDistance;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void CircleAround_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            // The stored enemy.distance replaces the measured value before GetCirclingDirection
            // reads the data; the change stays in data for TakeRandomDirection_1, which reads only
            // the across and depth values.
            data.manhattanDistance_d0 = (int)enemy.distance;
            var circlingDirection = controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)circlingDirection;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void Retreat_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            var targetDirection = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // XOR with 4 turns the direction to its opposite on the eight-step scale, so 1 becomes
            // 5.
            enemy.movingDinrection = (int)targetDirection ^ 4;
            UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
        }

        private void Approach_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            var targetDirection = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // enemy.distance serves as a turn offset here, masked to 0-7: direction 6 with offset
            // 3 gives 9 & 7 = 1.
            int movingDirection = ((int)targetDirection + (int)enemy.distance) & 7;
            enemy.movingDinrection = movingDirection;
            UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 7: the shared controller picks a new mode, and the chosen action runs in the same
        /// frame with freshly measured distance data.
        /// </summary>
        private void SetEnemyMode5AndRepeat_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            
            // Repeat random selection
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false); // this is not checked to be active
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                UnityEngine.Debug.LogError($"Invalid Signal enemy mode {enemy.mode}");
            }
        }

        /// <summary>
        /// Mode 8: once the timer runs out, a target still in reach (7 deep, 50 across) gets the
        /// back-facing knock: the enemy turns its back on the target and strikes backwards
        /// (object mode 24). Out of reach it decides again.
        /// </summary>
        private void PerformBackFacingKnockAttack_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref var subitem = ref enemy.characterModel.itemModel.subItemModel;
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 50)
            {
                CheckArea(frameInfo, ref enemy, controller);
                return;
            }
            // Frames with the target out of reach leave the timer alone; while the target is in
            // reach, a timer of N strikes on the (N+1)th such frame.
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            // Mode and timer are reset to 0 before the strike, so the next idle countdown decides
            // again on its first call.
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subitem.IsFacingRight = !data.isTargetToTheRight_d1_0;
            subitem.SetAnimation(AnimationId.i4C_BackAttack);
            subitem.objectMode = 24;

            int objectIndex = subitem.objectIndex;
            frameInfo.Schedule((() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false)), 0);
        }
    }
}
