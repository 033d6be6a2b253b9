/*
 * Drives Hakuyo while it stands, picking one behaviour each frame from a table indexed by
 * enemy.mode. UpdateMove handles hits first, then measures the distance to players. It faces the
 * target and dispatches to the current mode's action, or takes an idle path when no player
 * qualifies. Movement actions count modeTimer down and, once it drops below zero, call
 * CheckArea_1892C. That method chooses the next mode from range, the target's state and
 * aggressiveness. The attack modes 9 to 11 wait on the same timer before starting an attack
 * animation.
 */
using UnityEngine;
using static Sor2NewEra.Gameplay.EnemyController;

namespace Sor2NewEra.Gameplay
{
    public class HakuyoStandingController_18752 : IEnemyMoveController
    {
        /// <summary>
        /// Index equals enemy.mode, so the order of these twelve entries is the mode numbering;
        /// inserting or reordering entries changes what every mode value does.
        /// </summary>
        readonly EnemyActionMode[] enemyActions;

        /// <summary>
        /// Set by each construction, so it points at the latest instance;
        /// HakuyoInitializationController_1851E reaches standing behaviour through it.
        /// </summary>
        public static HakuyoStandingController_18752 Instance;

        public HakuyoStandingController_18752()
        {
            enemyActions = new EnemyActionMode[]
            {
                StayIdle_187F2_0,
                TakeRandomDirection_18880_1,
                ChasePlayer_18872_2,
                KeepSafeDistance_1882A_3,
                CircleAround_18818_4,
                Retreat_18846_5,
                Approach_1885C_6,
                SetEnemyMode5AndRepeat_18794_7,
                UpdateMovementWithWalkAnimation_1889A_8,
                Punch_188A8_9,
                HardPunch_188D8_A,
                FireFist_1890A_B,
            };

            Instance = this;
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var charModel = ref enemy.characterModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref charModel))
            {
                return;
            }

            ref var itemModel = ref charModel.itemModel;
            // Set every frame so a standing Hakuyo can always be hit, and height is pinned to the
            // ground.
            itemModel.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            itemModel.velocity3.y = 0;

            var enemyData = new CheckDistanceData();
            // The extra true argument narrows which players count; when none does, the idle path
            // re-checks without it.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref enemyData, true))
            {
                OnAllPlayersInactive_187A2(frameInfo, ref enemy, controller);
                return;
            }

            controller.UpdateOrientation(ref game, ref enemy, enemyData.isTargetToTheRight_d1_0);

            ExecuteEnemyAction_1876E(frameInfo, ref enemy, controller, ref enemyData);
        }

        private void ExecuteEnemyAction_1876E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            // An out-of-range mode only logs and skips the frame; mode is left as is.
            if (enemy.mode < 0 || enemy.mode >= enemyActions.Length)
            {
                UnityEngine.Debug.LogError($"Invalid Hakuyo enemy mode {enemy.mode}");
                return;
            }

            enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Handles the case where no player passed the stricter check. If one passes the plain
        /// check, Hakuyo faces it, sets modeTimer 2 and walks at speed 12 toward distance 152, or
        /// idles when no direction results. The timer of 2 becomes 1 after the countdown in
        /// StayIdle or the walk, so CheckArea_1892C is not reached that frame.
        /// </summary>
        private void OnAllPlayersInactive_187A2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            var playerDataStruct = new CheckDistanceData();
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref playerDataStruct))
            {
                controller.UpdateOrientation(ref game, ref enemy, playerDataStruct.isTargetToTheRight_d1_0);
                enemy.modeTimer = 2;
                if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref playerDataStruct, 152, out var direction)
                    || direction == Direction.Invalid)
                {
                    StayIdle_187F2_0(frameInfo, ref enemy, controller, ref playerDataStruct);
                    return;
                }

                enemy.movingDinrection = (int)direction;
                enemy.movementSpeed = 12;
                UpdateMovementWithWalkAnimation_1889A_8(frameInfo, ref enemy, controller, ref playerDataStruct);
                return;
            }

            // With no player at all, modes 0 and 1 keep idling or walking unless modeTimer is
            // exactly 1; otherwise the controller picks mode 0 or 1 again.
            if (enemy.modeTimer != 1)
            {
                if (enemy.mode == 0)
                {
                    StayIdle_187F2_0(frameInfo, ref enemy, controller, ref playerDataStruct);
                    return;
                }

                if (enemy.mode == 1)
                {
                    UpdateMovementWithWalkAnimation_1889A_8(frameInfo, ref enemy, controller, ref playerDataStruct);
                    return;
                }
            }

            controller.SetInactivityEnemyMode_0_Or_1(ref game, ref enemy);
        }

        /// <summary>
        /// Mode 0: stand still, zero the ground velocity and run down the timer.
        /// </summary>
        private void StayIdle_187F2_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
            itemModel.velocity2 = IntVector2Model.zero;
            SubtractTimerAndCheckArea_1880E(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 1 and the tail of modes 2 to 4: a vulnerable target within 6 on y and under 110 on
        /// x cuts the walk short and re-decides at once; otherwise keep walking.
        /// </summary>
        private void TakeRandomDirection_18880_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            bool isTargetVulnerable = false;
            // A ref parameter cannot be captured by a lambda, so the result comes out through a
            // local bool that stays false unless the callback runs.
            game.ActOnItem(enemy.homingTargetId, (ref GameModel gameState, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            if (isTargetVulnerable && data.distance_d2_d3.y <= 6 && data.distance_d2_d3.x < 110)
            {
                CheckArea_1892C(frameInfo, ref enemy, controller);
                return;
            }

            UpdateMovementWithWalkAnimation_1889A_8(frameInfo, ref enemy, controller, ref data);
        }

        private void ChasePlayer_18872_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_18880_1(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 3: enemy.distance is the distance to reach; when no valid direction comes back
        /// Hakuyo idles instead of moving.
        /// </summary>
        private void KeepSafeDistance_1882A_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, (int)enemy.distance, out var direction)
                || direction == Direction.Invalid)
            {
                StayIdle_187F2_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_18880_1(frameInfo, ref enemy, controller, ref data);
        }

        private void CircleAround_18818_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            // data is passed by ref, so the overwritten manhattanDistance_d0 also stays in the
            // caller's copy for the rest of this action.
            data.manhattanDistance_d0 = (int)enemy.distance;
            enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            TakeRandomDirection_18880_1(frameInfo, ref enemy, controller, ref data);
        }

        private void Retreat_18846_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            // XOR 4 toggles bit 2 of the direction toward the target, for example 1 becomes 5 and
            // 6 becomes 2, and that value is walked.
            var direction = (int)controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data) ^ 4;
            enemy.movingDinrection = direction;
            UpdateMovementWithWalkAnimation_1889A_8(frameInfo, ref enemy, controller, ref data);
        }

        private void Approach_1885C_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)direction;
            UpdateMovementWithWalkAnimation_1889A_8(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 7: SetEnemyMode_5 rewrites the mode, the distances are measured again, and whatever
        /// mode results runs in this same frame.
        /// </summary>
        private void SetEnemyMode5AndRepeat_18794_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data);
            ExecuteEnemyAction_1876E(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 8, also the shared walk step: UpdateEnemyMoveInertia with 4 moves along
        /// movingDinrection at movementSpeed, then the countdown runs.
        /// </summary>
        private void UpdateMovementWithWalkAnimation_1889A_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
            SubtractTimerAndCheckArea_1880E(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 9: pre-decrement means modeTimer 3 waits through values 2, 1 and 0 and acts on the
        /// fourth frame. mode++ then moves on to mode 10 with a new random delay.
        /// </summary>
        private void Punch_188A8_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            if (--enemy.modeTimer >= 0)
            {
                return;
            }

            enemy.mode++;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
            subItemModel.objectMode = 22;
            subItemModel.SetAnimation(48);
        }

        private void HardPunch_188D8_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            // In mode 10, a target that has drifted beyond 7 on y or 68 on x makes Hakuyo
            // re-decide instead of waiting to hit.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 68)
            {
                CheckArea_1892C(frameInfo, ref enemy, controller);
                return;
            }

            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            if (--enemy.modeTimer >= 0)
            {
                return;
            }

            // Resetting mode and timer to 0 means that when Hakuyo stands again it starts from
            // idle.
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 24;
            subItemModel.SetAnimation(50);
        }

        /// <summary>
        /// Mode 11: after the delay chosen in loc_189EE, the fire fist starts through object mode
        /// 26 and mode resets to 0.
        /// </summary>
        private void FireFist_1890A_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref CheckDistanceData data)
        {
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            if (--enemy.modeTimer >= 0)
            {
                return;
            }

            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 26;
            subItemModel.SetAnimation(52);
        }

        /// <summary>
        /// The timer is not reset here. Only the CheckArea_1892C branches that set modeTimer stop
        /// it from firing again on the next frame.
        /// </summary>
        private void SubtractTimerAndCheckArea_1880E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (--enemy.modeTimer < 0)
            {
                CheckArea_1892C(frameInfo, ref enemy, controller);
            }
        }

        /// <summary>
        /// Chooses the next mode, with checks in this order: no player, Manhattan distance over
        /// 184, target off-line by more than 7 on y or not vulnerable, close under 56 on x,
        /// mid-range under 110 with aggressiveness 6 or more. When none of these applies, Hakuyo
        /// walks at speed 16. Because 56 is tested first, close targets never reach loc_189EE.
        /// </summary>
        private void CheckArea_1892C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            var enemyData = new CheckDistanceData();
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref enemyData, true))
            {
                controller.SetEnemyMode_0(ref game, ref enemy);
                return;
            }

            if (enemyData.manhattanDistance_d0 > 184)
            {
                controller.SetEnemyMode_6(ref game, ref enemy);
                return;
            }

            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel gameState, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            if (enemyData.distance_d2_d3.y > 7 || !isTargetVulnerable)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            if (enemyData.distance_d2_d3.x < 56)
            {
                loc_189AE(frameInfo, ref enemy, controller);
                return;
            }

            if (enemy.enemyAgressiveness >= 6 &&
                enemyData.distance_d2_d3.x < 110)
            {
                loc_189EE(frameInfo, ref enemy, controller);
                return;
            }

            enemy.mode = 8;
            enemy.movementSpeed = 16;
            // Base direction 2 when the target is above, else 0, then doubled to 4 or 0. When
            // within 1 on y the choice comes from bit 1 of globalTimer instead: timer 6 gives 2,
            // then 4; timer 5 gives 0.
            int direction = enemyData.isTargetAbove_d1_1 ? 2 : 0;
            if (enemyData.distance_d2_d3.y <= 1)
            {
                direction = (game.globalTimer & 2);
            }

            direction += direction;

            enemy.movingDinrection = direction;
            // The walk lasts GetRandomValue_2 with 15 and 20 frames before the next decision.
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref game, 15, 20);
        }

        /// <summary>
        /// Close range: at aggressiveness 4 or more, a target with nonzero height starts object
        /// mode 28 with animation 54. Otherwise mode 9 with a random delay leads to the punches.
        /// The &amp; on two bools gives the same result as &amp;&amp;.
        /// </summary>
        private void loc_189AE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            bool isTargetInTheAir = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel gameState, ref ItemModel item) =>
            {
                isTargetInTheAir = item.velocity3.y != 0;
            });

            if (enemy.enemyAgressiveness >= 4 & isTargetInTheAir)
            {
                subItemModel.objectMode = 28;
                subItemModel.SetAnimation(54);
                return;
            }

            enemy.mode = 9;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
        }

        /// <summary>
        /// Mid-range choice using random bytes from 0 to 255. With aggressiveness 5 or more and the
        /// target's next animation below 48, a byte at or above MinTimerMode_7_FE gives mode 4,
        /// else mode 11, the fire fist. Otherwise a byte at or above RandomTimerMode_7_FF gives
        /// mode 3, else a jump. For example, a threshold of 200 sends 56 of the 256 values to the
        /// first outcome.
        /// </summary>
        private void loc_189EE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            bool isTargetInNonOffenciveAnimation = false;
            game.ActOnSubItem(enemy.homingTargetId, (ref GameModel gameState, ref SubItemModel subItem) =>
            {
                isTargetInNonOffenciveAnimation = subItem.nextAnimationId < 48;
            });

            if (isTargetInNonOffenciveAnimation && enemy.enemyAgressiveness >= 5)
            {
                if ((game.ScrambleNumber() & 0xFF) >= enemy.MinTimerMode_7_FE)
                {
                    controller.SetEnemyMode_4(ref game, ref enemy);
                    return;
                }

                enemy.mode = 11;
                enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
                return;
            }

            if ((game.ScrambleNumber() & 0xFF) >= enemy.RandomTimerMode_7_FF)
            {
                controller.SetEnemyMode_3(ref game, ref enemy);
                return;
            }

            // Animation 6 is one that loc_18AAE in HakuyoJumpController_18A54 treats specially,
            // moving its landing frame from 100 to 110.
            subItemModel.objectMode = 30;
            subItemModel.SetAnimation(6);
        }
    }
}
