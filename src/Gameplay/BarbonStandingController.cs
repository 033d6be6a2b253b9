/*
 * Runs Barbon's fight each frame while he stands. Hits and grabs come first; then the nearest
 * player is measured and enemy.mode picks an action from a table. Movement modes walk or idle
 * while modeTimer counts down, and when it runs out CheckArea sorts the target by distance into a
 * throw, a punch combo, a round kick, a long walk or a random mode. The combo steps through modes
 * 8, 9 and 10 and ends in mode 7, which hands over to SetEnemyMode_5.
 */
namespace Sor2NewEra.Gameplay
{
    /* Location: 0x156A4 - 0x156DC */
    public partial class BarbonStandingController : IEnemyMoveController
    {
        /// <summary>
        /// The table is indexed by enemy.mode, so its order fixes the mode numbers: 0 is idle, 11
        /// is the round kick, and 12 is the walk that Loc_152A0 sets for a long approach.
        /// </summary>
        private readonly EnemyController.EnemyActionMode[] enemyActions;

        public BarbonStandingController()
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
                PerformTimedAttack_8,
                PerformInstantAttack_9,
                ComboEnd_A,
                RoundKick_B,
                UpdateMovementWithWalkAnimation,
            };
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;

            // A hit or grab this frame takes over and skips the rest.
            if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel))
            {
                return;
            }

            ref var itemModel = ref characterModel.itemModel;
            // The flag is set on every standing frame, which makes Barbon hittable again after
            // states that cleared it, such as a grab or mode 1 setup.
            itemModel.status1 |= ObjectStatus1.b7_Vulnerable;
            // Vertical speed is zeroed while standing. CheckThrow and Loc_152F6 read a nonzero
            // velocity3.y on the target as airborne.
            itemModel.velocity3.y = 0;

            var data = new EnemyController.CheckDistanceData();
            // If the full check fails, a second, looser check runs before Barbon gives up on the
            // players.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, fullCheck: true))
            {
                OnAllPlayersInactive(frameInfo, ref enemy, controller);
                return;
            }

            // Barbon turns to face the target before the action runs, so an attack started this
            // frame points at it.
            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
            CallEnemyMove(frameInfo, ref enemy, controller, ref data);

            return;
        }

        private void CallEnemyMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Modes outside 0 to 12 only log an error, and Barbon does nothing that frame.
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                UnityEngine.Debug.LogError("Invalid Barbon enemy mode " + enemy.mode);
            }
        }

        private void OnAllPlayersInactive(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;

            var nextPlayerSet = new EnemyController.CheckDistanceData();
            // When the looser check finds a player, Barbon faces them and tries to walk to a
            // distance of 0x80 at speed 12. enemy.mode is not changed here.
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref nextPlayerSet, false))
            {
                controller.UpdateOrientation(ref game, ref enemy, nextPlayerSet.isTargetToTheRight_d1_0);
                // The idle or walk below decrements this timer to 1, so CheckArea is not reached
                // this frame.
                enemy.modeTimer = 2;
                if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref nextPlayerSet, 0x80, out var direction) || direction == Direction.Invalid)
                {
                    StayIdle_0(frameInfo, ref enemy, controller, ref nextPlayerSet);
                }
                else
                {
                    enemy.movingDinrection = (int)direction;
                    enemy.movementSpeed = 12;
                    UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller, ref nextPlayerSet);
                }
            }
            else
            {
                StayIdle_0(frameInfo, ref enemy, controller, ref nextPlayerSet);
            }
        }

        // 0x1578A
        private void UpdateMovementWithWalkAnimation(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, (int)AnimationId.i4_Walking);
            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        private void SubtractTimerAndCheckArea(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // CheckArea runs on the call where the timer drops below zero. A timer of 0 becomes -1
            // and re-evaluates at once; a timer of 3 re-evaluates on the fourth call.
            if (--enemy.modeTimer < 0)
            {
                CheckArea(frameInfo, ref enemy, controller);
            }
        }

        private void CheckArea(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            var nextPlayerSet = new EnemyController.CheckDistanceData();
            // Fresh distance data is taken with the full check. If no player is found, Barbon goes
            // to SetEnemyMode_0.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref nextPlayerSet, true))
            {
                // 0x1A070
                controller.SetEnemyMode_0(ref game, ref enemy);
                return;
            }

            // The bands are tested in order: manhattan under 32 tries a throw, over 160 goes to
            // SetEnemyMode_6, a vertical gap over 7 picks a random mode, a horizontal gap under 20
            // tries a throw, and the rest picks an attack. For example, manhattan 83, vertical 3
            // and horizontal 80 reaches Loc_152A0, which starts the long walk.
            if (nextPlayerSet.manhattanDistance_d0 < 32)
            {
                // 0x153C8
                CheckThrow(frameInfo, ref enemy, controller, ref nextPlayerSet);
            }
            else if (nextPlayerSet.manhattanDistance_d0 > 160)
            {
                // 0x1519A
                controller.SetEnemyMode_6(ref game, ref enemy);
            }
            else if (nextPlayerSet.distance_d2_d3.y > 7)
            {
                // 0x1A018
                controller.SetRandomEnemyMode(ref game, ref enemy);
            }
            else if (nextPlayerSet.distance_d2_d3.x < 20)
            {
                // 0x153C8
                CheckThrow(frameInfo, ref enemy, controller, ref nextPlayerSet);
            }
            else
            {
                // 0x152A0
                Loc_152A0(frameInfo, ref enemy, controller, ref nextPlayerSet);
            }
        }

        /// <summary>
        /// Chooses by horizontal gap when the target is hittable: under 62 goes to the punch or
        /// block logic, 62 to 73 to the round kick in mode 11, and 74 or more to a walk in mode 12.
        /// A target that cannot be hit gets a random mode.
        /// </summary>
        private void Loc_152A0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            var isTargetVulnerable = false;

            // If the callback does not run, isTargetVulnerable stays false and a random mode
            // follows.
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
            {
                isTargetVulnerable = item.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            if (!isTargetVulnerable)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
            }
            else if (data.distance_d2_d3.x < 62)
            {
                Loc_152F6(frameInfo, ref enemy, controller, ref data);
            }
            else if (data.distance_d2_d3.x < 74)
            {
                enemy.mode = 11;
            }
            else
            {
                enemy.mode = 12;
                enemy.movementSpeed = 21;

                var jumpMode = data.isTargetAbove_d1_1;
                if (data.distance_d2_d3.y <= 1)
                {
                    jumpMode = (game.globalTimer & 2) == 1;
                }

                enemy.movingDinrection = jumpMode ? 4 : 0;
                // The mask always gives 0 to 15, so CheckArea comes after 1 to 16 countdown calls.
                enemy.modeTimer = game.GetRandomValue_2(20) & 15;
            }
        }

        // 0x152F6
        private void Loc_152F6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            // If isTargetFacingOppositeDirection_d1_2 is set and the target's nextAnimationId is
            // at or past i30_PunchBlock, Barbon guards instead of attacking.
            if (data.isTargetFacingOppositeDirection_d1_2)
            {
                var isTargetAttacking = false;
                game.ActOnSubItem(enemy.homingTargetId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    isTargetAttacking = subItem.nextAnimationId >= (int)AnimationId.i30_PunchBlock;
                });

                if (isTargetAttacking)
                {
                    // 0x1A0AA
                    InitializeBarbonBlock(frameInfo, ref enemy, controller, ref data);
                    return;
                }
            }

            var isTargetInTheAir = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
            {
                isTargetInTheAir = item.velocity3.y != 0;
            });

            // An airborne target skips straight to mode 10, the last hit of the combo. A grounded
            // one starts at mode 8, with a countdown of 2 plus GetRandomValue_2(4).
            if (isTargetInTheAir)
            {
                enemy.mode = 10;
            }
            else
            {
                enemy.mode = 8;
                enemy.modeTimer = game.GetRandomValue_2(4) + 2;
            }
        }

        // 0x153C8
        private void CheckThrow(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Tries to grab the target. Any state that sets shouldGoTo0x152A0 falls back to
            // Loc_152A0's choice, and a failed roll goes to SetEnemyMode_3.
            ref var game = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;
            ref var itemModel = ref characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            var shouldGoTo0x152A0 = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
            {
                // The target cannot be grabbed if it is invulnerable, already grabbed, grabbing
                // someone or airborne. With improvements on, it also cannot be grabbed while still
                // invincible, or within the first 20 progress of either animation id whose half
                // equals i25_Backflip.
                shouldGoTo0x152A0 = !item.status1.HasFlag(ObjectStatus1.b7_Vulnerable) || item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed) || item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) || item.velocity3.y != 0 || (GameSessionConfiguration.data.hasImprovements && item.invincibilityTimer > 0) || (GameSessionConfiguration.data.hasImprovements && item.subItemModel.currentAnimationId / 2 == (int)AnimationId.i25_Backflip && item.subItemModel.currentAnimationFrameProgress < 20);
            });

            if (shouldGoTo0x152A0)
            {
                Loc_152A0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // The throw chance works like this: with MinTimerMode_6_FC at 100, low bytes 0 to 99
            // throw and 100 to 255 go to SetEnemyMode_3.
            if ((game.ScrambleNumber() & 0xFF) >= enemy.MinTimerMode_6_FC)
            {
                controller.SetEnemyMode_3(ref game, ref enemy);
                return;
            }

            // These are copied to plain locals because ref locals cannot be captured by the
            // lambdas below.
            var isEnemyFacingRight = subItemModel.IsFacingRight;
            var enemyIndex = subItemModel.objectIndex;

            game.ActOnCharacter(enemy.homingTargetId, (ref GameModel game, ref CharacterModel character) =>
            {
                ref var item = ref character.itemModel;
                ref var subItem = ref item.subItemModel;

                // The target's hit-from-right flag is the reverse of Barbon's facing, so a Barbon
                // facing right leaves it clear.
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b0_WasHitFromRight, !isEnemyFacingRight);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);

                // The target's attackerCharacterId and Barbon's attackedCharacterId, set below,
                // point at each other, with -1 in the other slot of each.
                character.attackerCharacterId = enemyIndex;
                character.attackedCharacterId = -1;

                subItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                subItem.objectMode = 12;
            });

            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing);
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);

            characterModel.attackedCharacterId = enemy.homingTargetId;
            characterModel.attackerCharacterId = -1;

            var targetOffset = 0;

            // 0x15446
            var cameraOffsetX = game.cameraPosition.x + (itemModel.position.x >> 0x10);
            // When the camera x plus Barbon's integer x is 56 or less, he faces left and the
            // target moves 24 left. At 0x108 or more he faces right and the target moves 24 right;
            // in between, nothing moves. For example, a sum of 40 gives facing left and an offset
            // of -24.
            if (cameraOffsetX <= (24 * 2 + 8))
            {
                subItemModel.IsFacingRight = false;
                targetOffset = -24;
            }
            else if (cameraOffsetX >= 0x108)
            {
                subItemModel.IsFacingRight = true;
                targetOffset = 24;
            }

            // The facing is read again because the branch above may have turned Barbon; the
            // earlier lambda saw the old facing.
            isEnemyFacingRight = subItemModel.IsFacingRight;

            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
            {
                ref var animationSubItem = ref item.subItemModel;
                animationSubItem.IsFacingRight = !isEnemyFacingRight;
                // targetOffset is in whole pixels and is shifted into the 16.16 position, so -24
                // becomes -0x180000.
                item.position.x += targetOffset << 0x10;
            });

            // Barbon returns to mode 0 with a 0x0E countdown, and CheckGrab is then called in the
            // same frame.
            enemy.modeTimer = 0x0E;
            enemy.mode = 0;
            controller.CheckGrab(frameInfo, ref characterModel);
        }

        private void InitializeBarbonBlock(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            FlagUtilities.SetFlag(ref itemModel.status5, ObjectStatus5.b0_IsBlocking);
            // The guard lasts 15 plus GetRandomValue_2(25) on modeTimer, in object mode 42 with
            // the punch-block animation.
            enemy.modeTimer = game.GetRandomValue_2(25) + 15;
            subItemModel.SetAnimation(AnimationId.i1C_BlockingPunch);
            subItemModel.objectMode = 42;
            return;
        }

        private void StayIdle_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Idle stops drift by zeroing velocity2, but the countdown still runs.
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
            enemy.characterModel.itemModel.velocity2 = new IntVector2Model();
            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        private void TakeRandomDirection_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            var isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            if (isTargetVulnerable)
            {
                // A hittable target that is close re-evaluates at once instead of walking. Close
                // means a gap sum under 30, or a horizontal gap under 60 within 6 vertically: gaps
                // of 50 and 4 qualify, 50 and 8 do not.
                if (data.distance_d2_d3.x + data.distance_d2_d3.y < 30 || data.distance_d2_d3.x < 60 && data.distance_d2_d3.y <= 6)
                {
                    CheckArea(frameInfo, ref enemy, controller);
                    return;
                }
            }

            // Modes 2, 3 and 4 set movingDinrection and end here, while mode 1 walks with whatever
            // direction it already has.
            controller.UpdateEnemyMoveInertia(ref game, ref enemy, (int)AnimationId.i4_Walking);
            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        private void ChasePlayer_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            var moveDirection = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);

            enemy.movingDinrection = (int)moveDirection;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void KeepSafeDistance_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            // enemy.distance is the gap to hold. If there is no usable direction, Barbon stands
            // idle.
            if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, enemy.distance, out var direction) || direction == Direction.Invalid)
            {
                StayIdle_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void CircleAround_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // GetCirclingDirection receives enemy.distance in place of the measured distance. This
            // edits the caller's data, but CheckArea measures afresh and does not read it.
            data.manhattanDistance_d0 = enemy.distance;
            var direction = controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);

            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void Retreat_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            var targetDirection = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // XOR with 4 moves the direction towards the target to another of the eight values,
            // for example 2 becomes 6. Unlike modes 2 to 4, there is no closeness check before
            // walking.
            enemy.movingDinrection = (int)targetDirection ^ 4;

            UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller, ref data);
        }

        private void Approach_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            var directionTowardsPlayer = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // enemy.distance is added to the direction and wrapped into 0 to 7: a direction of 6
            // plus a distance of 3 gives 9 & 7 = 1.
            enemy.movingDinrection = ((int)directionTowardsPlayer + enemy.distance) & 7;

            UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller, ref data);
        }

        private void SetEnemyMode5AndRepeat_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            // SetEnemyMode_5 picks the next mode, then distance is measured again and that mode
            // runs in this same frame.
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            CallEnemyMove(frameInfo, ref enemy, controller, ref data);
        }

        private void PerformTimedAttack_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;

            // A target out of punch reach, more than 7 apart vertically or more than 0x3D
            // horizontally, drops the combo for a random mode.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 0x3D)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            // Barbon waits out the countdown, then punches in object mode 22 and moves to mode 9
            // with a countdown of 4 plus GetRandomValue_2(8).
            enemy.modeTimer--;
            if (enemy.modeTimer >= 0)
            {
                return;
            }

            enemy.mode++;
            enemy.modeTimer = 4 + game.GetRandomValue_2(8);
            subItemModel.objectMode = 22;
            subItemModel.SetAnimation(AnimationId.i3A_NormalPunch);

            var enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm));
        }

        private void PerformInstantAttack_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;

            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 0x3D)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            // This uses the same reach test and punch as mode 8, but mode 10 follows with
            // modeTimer set to 0.
            enemy.modeTimer--;
            if (enemy.modeTimer >= 0)
            {
                return;
            }

            enemy.mode++;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 22;
            subItemModel.SetAnimation(AnimationId.i3A_NormalPunch);

            var enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm));
        }

        private void ComboEnd_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // The last hit reaches further, up to 0x4A horizontally. Beyond 54 the round kick
            // replaces the third punch, so a gap of 60 kicks and a gap of 40 punches.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 0x4A)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            if (data.distance_d2_d3.x > 54)
            {
                RoundKick_B(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // Both the third punch and the round kick end the combo by setting mode 7.
            enemy.mode = 7;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 24;
            subItemModel.SetAnimation(AnimationId.i3C_ThirdPunch);
        }

        /// <summary>
        /// Mode 11, a target just beyond third-punch reach: the round kick (object mode 30), after
        /// which Barbon drops to mode 7, which retreats.
        /// </summary>
        private void RoundKick_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            enemy.mode = 7;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 30;
            subItemModel.SetAnimation(AnimationId.i40_ComboEndB);

            // The index is copied to a local for the scheduled sound's lambda, as in the punches.
            var enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm));
        }
    }
}
