/*
 * Runs Electra's standing state each frame. After the hit and grab checks, it marks her
 * vulnerable, measures the distance to the players and dispatches on enemy.mode through a table of
 * ten handlers. Movement handlers set a direction and speed and then count modeTimer down. When
 * the timer drops below zero, CheckArea measures again and picks what comes next: a new mode, a
 * fly kick, a delayed strike (mode 8) or a chain of shadow sub-items. Handlers often call one
 * another directly, so one frame can pass through several modes without enemy.mode changing. When
 * the distance check with true fails, OnAllPlayersInactive keeps her facing and walking or idling.
 */
namespace Sor2NewEra.Gameplay
{
    public partial class ElectraStandingController : IEnemyMoveController
    {
        private readonly EnemyController.EnemyActionMode[] enemyActions;

        public ElectraStandingController()
        {
            // The position of each entry is its mode number, and ExecuteEnemyAction indexes this
            // array directly. Reordering the entries therefore changes what modes such as 8
            // (delayed strike) or 9 (walking) do.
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
                PerformSimpleAttack_8,
                UpdateMovementWithWalkAnimation_9
            };
        }

        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel enemyData = ref enemy.characterModel;

            // A hit or grab this frame takes over the enemy, so none of the standing logic below
            // runs and the vulnerable flag is left as it is.
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemyData))
            {
                return;
            }

            ref ItemModel item = ref enemyData.itemModel;

            // Electra is marked vulnerable on every standing frame. The same flag on the target
            // decides in CheckArea and TakeRandomDirection_1 whether she engages.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            item.velocity3.y = 0;

            var data = default(EnemyController.CheckDistanceData);
            // Normal modes run only when this check with true succeeds. On failure,
            // OnAllPlayersInactive retries the check with false.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
            {
                OnAllPlayersInactive(frameInfo, ref enemy, controller);
                return;
            }

            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);

            ExecuteEnemyAction(frameInfo, ref enemy, controller, ref data);
        }

        private void ExecuteEnemyAction(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            // An out-of-range mode only logs an error, so Electra does nothing this frame.
            // Negative values are caught by the first test.
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                UnityEngine.Debug.LogError($"Invalid Electra enemy mode {enemy.mode}");
            }
        }

        /// <summary>
        /// Handles frames where the check with true failed. If the check with false finds a target,
        /// Electra turns to it and walks toward distance 144 at speed 12, or idles if no direction
        /// is found. Otherwise, modes 0 and 1 keep running while modeTimer is not 1, and every
        /// other case goes to SetInactivityEnemyMode_0_Or_1.
        /// </summary>
        private void OnAllPlayersInactive(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            var data = default(EnemyController.CheckDistanceData);
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
            {
                controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);

                // Resetting the timer to 2 on each such frame means the single decrement in
                // StayIdle_0 or the walk handler only brings it to 1, so CheckArea never fires on
                // this path.
                enemy.modeTimer = 2;

                if (
                    !controller.CheckDirectionToReachDistance(
                        ref game,
                        ref enemy,
                        ref data,
                        144,
                        out Direction directionToGo
                    )
                    || directionToGo == Direction.Invalid
                )
                {
                    StayIdle_0(frameInfo, ref enemy, controller, ref data);
                    return;
                }

                enemy.movingDinrection = (int)directionToGo;
                enemy.movementSpeed = 12;
                // The mode 9 handler is called directly, so enemy.mode keeps its stored value.
                UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                if (enemy.modeTimer != 1)
                {
                    if (enemy.mode == 0)
                    {
                        StayIdle_0(frameInfo, ref enemy, controller, ref data);
                        return;
                    }
                    if (enemy.mode == 1)
                    {
                        UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
                        return;
                    }
                }
                controller.SetInactivityEnemyMode_0_Or_1(ref game, ref enemy);
            }
        }

        private void UpdateMovementWithWalkAnimation_9(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 30);

            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        private void SubtractTimerAndCheckArea(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            // The pre-decrement means a timer of 0 runs CheckArea on the next call (0 becomes -1).
            // A timer of n lets n calls pass first and runs CheckArea on call n+1.
            if (--enemy.modeTimer < 0)
            {
                CheckArea(frameInfo, ref enemy, controller);
            }
        }

        /// <summary>
        /// Picks the next action from fresh distance data, testing in this order: no target sets
        /// mode 0; a Manhattan distance over 152 sets mode 6; under 24 starts the fly kick; a
        /// vertical gap over 7 or a non-vulnerable target gives a random mode. Otherwise, a
        /// horizontal gap under 160 goes to the near choice, and anything else to the far choice.
        /// </summary>
        private void CheckArea(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            var data = default(EnemyController.CheckDistanceData);
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
            {
                controller.SetEnemyMode_0(ref game, ref enemy);
                return;
            }

            if (data.manhattanDistance_d0 > 152)
            {
                controller.SetEnemyMode_6(ref game, ref enemy);
                return;
            }

            // The kick test comes before the lane and vulnerability tests, so a target within 24
            // is kicked even when it is not vulnerable.
            if (data.manhattanDistance_d0 < 24)
            {
                InitializeFlyKick(frameInfo, ref enemy, controller, ref data);
                return;
            }

            if (data.distance_d2_d3.y > 7)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            var targetIsInvincible = false;

            // targetIsInvincible starts false and becomes true only if the callback runs and finds
            // b7_Vulnerable cleared on the homing target.
            game.ActOnItem(
                enemy.homingTargetId,
                (ref GameModel game, ref ItemModel targettedItem) =>
                {
                    targetIsInvincible = !targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                }
            );

            if (targetIsInvincible)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            if (data.distance_d2_d3.x < 160)
            {
                IfNearTargetCharacter(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                IfFarFromTargetCharacter(frameInfo, ref enemy, controller, ref data);
            }
        }

        /// <summary>
        /// Near-range choice. When enemyAgressiveness is 4 or more, Electra reacts to the target's
        /// animation and height. Beyond 85 horizontally, she may also take mode 4, take mode 3 or
        /// spawn the shadow chain. In every other case, a random byte chooses between the far walk
        /// and the delayed strike of mode 8.
        /// </summary>
        private void IfNearTargetCharacter(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            var controls = frameInfo.Controller;

            if (enemy.enemyAgressiveness >= 4)
            {
                var isTargetAnimationAbove0x30 = false;
                var isTargetInTheAir = false;

                game.ActOnItem(
                    enemy.homingTargetId,
                    (ref GameModel game, ref ItemModel item) =>
                    {
                        isTargetAnimationAbove0x30 = item.subItemModel.nextAnimationId >= 0x30;
                        isTargetInTheAir = item.velocity3.y != 0;
                    }
                );

                if (isTargetAnimationAbove0x30)
                {
                    InitializeFlyKick(frameInfo, ref enemy, controller, ref data);
                    return;
                }

                if (isTargetInTheAir)
                {
                    enemy.mode = 8;
                    enemy.modeTimer = 0;

                    if (data.distance_d2_d3.x > 28)
                    {
                        // The strike delay grows with the horizontal gap. At a gap of 60 the timer
                        // is (60 - 28) >> 1 = 16, so PerformSimpleAttack_8 waits 16 calls and
                        // strikes on the 17th. At 28 or less, it strikes on the first call.
                        enemy.modeTimer = (data.distance_d2_d3.x - 0x1C) >> 1;
                    }
                    return;
                }

                if (data.distance_d2_d3.x > 85)
                {
                    if (!EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item))
                    {
                        controller.SetEnemyMode_4(ref game, ref enemy);
                    }
                    else if ((game.ScrambleNumber() & 0xFF) >= enemy.RandomTimerMode_6_FD)
                    {
                        controller.SetEnemyMode_3(ref game, ref enemy);
                    }
                    else
                    {
                        // The chain needs nine free sub-item slots, matching the nine loop passes
                        // in SpawnSubItemAsElectraShadow. With fewer free slots, the delayed
                        // strike is used instead.
                        if (controls.GetNumberOfFreeSubItemSlots(ref game) < 9)
                        {
                            InitiateFallingFromFreeFallingState(frameInfo, ref enemy, controller, ref data);
                        }
                        else
                        {
                            SpawnSubItemAsElectraShadow(frameInfo, ref enemy, controller, ref data);
                            // Mode and timer go back to 0, so the next standing frame decides
                            // again at once. Her own sub-item is put into object mode 28 with
                            // animation 56.
                            enemy.mode = 0;
                            enemy.modeTimer = 0;
                            subItem.SetAnimation(56);
                            subItem.objectMode = 28;
                        }
                    }
                    return;
                }
            }

            // Bytes at or above MinTimerMode_6_FC pick the far walk, and bytes below it pick the
            // delayed strike.
            if ((game.ScrambleNumber() & 0xFF) >= enemy.MinTimerMode_6_FC)
            {
                IfFarFromTargetCharacter(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                InitiateFallingFromFreeFallingState(frameInfo, ref enemy, controller, ref data);
            }
        }

        private void InitiateFallingFromFreeFallingState(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            enemy.mode = 8;
            enemy.modeTimer = game.GetRandomValue_2(10) + 4;
        }

        /// <summary>
        /// Builds a linked chain of up to nine sub-items ahead of and above Electra. Each new piece
        /// points back to the previous one through referencedObjectId, and the first piece points
        /// to -1. Electra's own sub-item ends up pointing to the last piece, so the chain can be
        /// walked from her back to its start.
        /// </summary>
        private void SpawnSubItemAsElectraShadow(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            var controls = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // These values are copied into plain locals because the callback below cannot capture
            // the ref locals item and subItem.
            var electraPosition = item.position;
            var isElectraFacingRight = item.subItemModel.IsFacingRight;
            int previousItemIndex = -1;
            var paletteLine = subItem.paletteLine;

            for (var i = 0; i < 9; ++i)
            {
                // A -1 slot ends the loop early. In that case the case 8 piece is never made and
                // the chain has fewer than nine links.
                var itemIndex = controls.GetFreeSubItemSlot(ref game);
                if (itemIndex == -1)
                {
                    break;
                }

                // The callback reads i and previousItemIndex as they are now, so the links come
                // out right only if ActOnSubItem runs it before the loop moves on.
                game.ActOnSubItem(
                    itemIndex,
                    (ref GameModel game, ref SubItemModel subItem) =>
                    {
                        subItem.pack = ContentPacks.OriginalPackHash;
                        subItem.entityType = 8;
                        subItem.ignoreRendering = true;
                        subItem.objectMode = 2;
                        subItem.currentAnimationId = -1;

                        subItem.screenPosition = electraPosition;
                        // The offsets are shifted by 16 to match the position's upper 16 bits (the
                        // part other code reads with >> 16). Each piece sits 0x4E ahead in the
                        // facing direction and 0x2B up.
                        subItem.screenPosition.x += (0x4E << 16) * (isElectraFacingRight ? 1 : -1);
                        subItem.screenPosition.y -= 0x2B << 16;

                        subItem.SetAnimation(26);
                        subItem.referencedObjectId = previousItemIndex;
                        subItem.customZOrder = electraPosition.y;
                        subItem.paletteLine = paletteLine;

                        // The first piece gets animation 34 and sits one more unit up. The ninth
                        // piece gets animation 28, and the others keep animation 26.
                        switch (i)
                        {
                            case 0:
                                subItem.screenPosition.y -= 0x1 << 16;
                                subItem.SetAnimation(34);
                                break;
                            case 8:
                                subItem.SetAnimation(28);
                                break;
                        }
                    }
                );

                previousItemIndex = itemIndex;
            }

            subItem.referencedObjectId = previousItemIndex;
        }

        /// <summary>
        /// Far choice: switches to mode 9, walking at speed 8 with a timer of 0x19 (25) plus
        /// GetRandomValue_2(20). The direction is either 0 or 4.
        /// </summary>
        private void IfFarFromTargetCharacter(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            enemy.mode = 9;
            enemy.movementSpeed = 8;
            var directionToMove = data.isTargetAbove_d1_1 ? 2 : 0;

            // When the target is within 1 vertically, bit 1 of globalTimer picks the direction
            // instead of the target's side.
            if (data.distance_d2_d3.y <= 1)
            {
                directionToMove = game.globalTimer & 2;
            }

            // Doubling maps 0 to 0 and 2 to 4, the two values that differ by the bit Retreat_5
            // flips. For example, a target above at a gap of 5 gives 2, then 4.
            directionToMove += directionToMove;

            enemy.movingDinrection = directionToMove;
            enemy.modeTimer = 0x19 + game.GetRandomValue_2(20);
        }

        private void StayIdle_0(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
            SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 1, which modes 2 to 4 also end in. Walking continues while the target is not
        /// vulnerable, more than 6 away vertically, or 160 or more away horizontally. Otherwise,
        /// CheckArea decides at once without waiting for the timer.
        /// </summary>
        private void TakeRandomDirection_1(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            var isTargetVulnerable = false;

            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            if (!isTargetVulnerable || data.distance_d2_d3.y > 6 || data.distance_d2_d3.x >= 160)
            {
                UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
                return;
            }

            CheckArea(frameInfo, ref enemy, controller);
        }

        private void ChasePlayer_2(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            var direction = controller.GetDirectionTowardsTarget(
                ref frameInfo.EditableGameState,
                ref enemy,
                ref data
            );

            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void KeepSafeDistance_3(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            if (
                !controller.CheckDirectionToReachDistance(
                    ref frameInfo.EditableGameState,
                    ref enemy,
                    ref data,
                    enemy.distance,
                    out Direction directionToGo
                )
                || directionToGo == Direction.Invalid
            )
            {
                StayIdle_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            enemy.movingDinrection = (int)directionToGo;
            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void CircleAround_4(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            // The circling helper receives enemy.distance through the Manhattan field. The
            // measured value is lost, but the code that follows this frame either ignores that
            // field or measures again.
            data.manhattanDistance_d0 = enemy.distance;
            enemy.movingDinrection = (int)controller.GetCirclingDirection(
                ref frameInfo.EditableGameState,
                ref enemy,
                ref data
            );

            TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void Retreat_5(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            Direction directionFacingAt = controller.GetDirectionTowardsTarget(
                ref frameInfo.EditableGameState,
                ref enemy,
                ref data
            );

            // XOR with 4 flips one bit of the direction toward the target, so 0 becomes 4 and 4
            // becomes 0.
            enemy.movingDinrection = (int)directionFacingAt ^ 4;
            UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 6 walks toward the target with no lane or vulnerability test, so only the timer
        /// running out brings a new decision.
        /// </summary>
        private void Approach_6(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            Direction directionTowardsTarget = controller.GetDirectionTowardsTarget(
                ref frameInfo.EditableGameState,
                ref enemy,
                ref data
            );

            enemy.movingDinrection = (int)directionTowardsTarget;
            UpdateMovementWithWalkAnimation_9(frameInfo, ref enemy, controller, ref data);
        }

        private void SetEnemyMode5AndRepeat_7(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            // Mode 7 only relays. After SetEnemyMode_5, it refreshes the distance data, ignoring
            // the check's result, and dispatches again in the same frame on whatever mode was
            // left.
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            ExecuteEnemyAction(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 8: once the timer runs out Electra strikes (object mode 26) and decides again
        /// afterwards.
        /// </summary>
        private void PerformSimpleAttack_8(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            // Resetting mode and timer lets the next standing frame run CheckArea right away,
            // since StayIdle_0 takes 0 to -1.
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.objectMode = 26;
            subItem.SetAnimation(AnimationId.i3A_NormalPunch);
            // The index is copied because the scheduled lambda cannot capture the ref local
            // subItem.
            int enemyId = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
        }

        /// <summary>
        /// Starts the fly kick (object mode 30) against a target that is too close or attacking;
        /// Electra decides again once it is over.
        /// </summary>
        private void InitializeFlyKick(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller,
            ref EnemyController.CheckDistanceData data
        )
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            enemy.mode = 0;
            enemy.modeTimer = 0;
            // Facing comes from the distance data passed in, which its callers measured this
            // frame.
            subItem.IsFacingRight = data.isTargetToTheRight_d1_0;
            subItem.objectMode = 30;
            subItem.SetAnimation(AnimationId.i36_JumpForwardAttack);
            int enemyId = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
        }
    }
}
