/*
 * Drives Mr X on foot. UpdateMove keeps him vulnerable and lets CheckHitsAndGrabs claim the frame
 * first. When a player is in reach, he turns to the target and enemy.mode is dispatched through
 * the enemyActions table. Most handlers set movingDinrection, walk or idle, and spend modeTimer.
 * When the timer drops below zero, CheckArea_1EB1E picks the next mode: slap (9), gunfire (10),
 * sidestep (8) or a random one. Gunfire walks him to a screen edge band and starts a burst there.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class MrXStandingController_1E8BC : IEnemyMoveController
    {
        /// <summary>
        /// Indexed by enemy.mode, so the order of the entries is what ties each stored mode number
        /// to its handler. Reordering or inserting entries changes the meaning of every mode value.
        /// </summary>
        private readonly EnemyController.EnemyActionMode[] enemyActions;

        /// <summary>
        /// Set by the most recent constructor call. MrXInitializationController_1E6CC reaches this
        /// controller only through this field and skips the call while it is null.
        /// </summary>
        public static MrXStandingController_1E8BC Instance;

        public MrXStandingController_1E8BC()
        {
            enemyActions = new EnemyController.EnemyActionMode[] {
                StayIdle_1E996_0,
                TakeRandomDirection_1EAC6_1,
                ChasePlayer_1EAB8_2,
                KeepSafeDistance_1E9CE_3,
                CircleAround_1E9BC_4,
                Retreat_1EA8C_5,
                Approach_1EAA2_6,
                SetEnemyMode5AndRepeat_1E8FC_7,
                UpdateMovementWithWalkAnimation_1EAE0_8,
                Spank_1EAEE_9,
                GunFire_1E9EA_A,
            };

            // We only need Instance for the UpdateMove method.
            Instance = this;
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;
            ref var item = ref characterModel.itemModel;

            // Mr X is always vulnerable
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            item.velocity3.y = 0;

            // When this returns true, the hit or grab handling owns the frame and no action runs.
            if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel))
            {
                return;
            }

            EnemyController.CheckDistanceData data = new EnemyController.CheckDistanceData();
            // Passing true here differs from the false used in the fallback. A failed check hands
            // over to OnAllPlayersInactive_1E90A, which measures again with false.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
            {
                OnAllPlayersInactive_1E90A(frameInfo, ref enemy, controller);
                return;
            }

            // Orientation is set before any action runs. InitGunFire_1EA4C later overrides it from
            // the screen position.
            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);

            ExecuteEnemyAction_1E8D8(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// A mode outside 0 to 10 is only logged. The mode stays unchanged, so the same error
        /// repeats on every frame.
        /// </summary>
        private void ExecuteEnemyAction_1E8D8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                Debug.LogError("Invalid Mr.X enemy mode " + enemy.mode);
            }
        }

        /// <summary>
        /// Fallback when the first distance check fails. If a target is found and its sub-item is
        /// not in object mode 8 or 10, Mr X holds 96 units (24 * 4) from it at speed 12, or idles.
        /// modeTimer is reset to 2 on every such frame, so the countdown (2 to 1) never reaches the
        /// re-plan here. Otherwise he plays the charge animation.
        /// </summary>
        private void OnAllPlayersInactive_1E90A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            EnemyController.CheckDistanceData data = new EnemyController.CheckDistanceData();

            // Between stages: send Shiva
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
            {
                bool isTargetObjectMode8Or10 = false;
                game.ActOnSubItem(enemy.homingTargetId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    isTargetObjectMode8Or10 = (subItem.objectMode == 8) || (subItem.objectMode == 10);
                });
                if (!isTargetObjectMode8Or10)
                {
                    controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);

                    enemy.modeTimer = 2;

                    if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, 24 * 4, out Direction distanceDirection) || distanceDirection == Direction.Invalid)
                    {
                        StayIdle_1E996_0(frameInfo, ref enemy, controller, ref data);
                    }
                    else
                    {
                        enemy.movingDinrection = (int)distanceDirection;
                        enemy.movementSpeed = 12;
                        UpdateMovementWithWalkAnimation_1EAE0_8(frameInfo, ref enemy, controller, ref data);
                    }
                    return;
                }
            }

            // Resume charging
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            // Masking bit 0 treats animations 8 and 9 alike. For example, 9 & ~1 = 8 keeps the
            // current animation, while 10 & ~1 = 10 restarts animation 8.
            if ((subItem.nextAnimationId & ~1) != 8)
            {
                subItem.SetAnimation(8);
            }

            // If charging, play the adequate sfx
            if (subItem.currentAnimationFrameProgress == 24)
            {
                // The sound is queued only on the frame where the progress equals 24. The index is
                // copied into a local because a ref local cannot be captured by the lambda.
                int enemyId = subItem.objectIndex;
                frameInfo.Schedule(() =>
                {
                    return new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "48", AudioEffect.Channel.voice);
                });
            }
        }

        /// <summary>
        /// Idling still spends modeTimer, so every idle ends in a re-plan.
        /// </summary>
        private void StayIdle_1E996_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            item.subItemModel.SetAnimation(AnimationId.i0_Standing);
            item.velocity2 = IntVector2Model.zero;
            SubtractTimerAndCheckArea_1E9B2(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Shared tail of modes 1 to 4. Mr X walks in the direction already chosen until a
        /// vulnerable target is within 7 in y and under 58 in x. He then re-plans at once, and
        /// CheckArea_1EB1E uses the same limits, so that re-plan leads to the slap setup.
        /// </summary>
        private void TakeRandomDirection_1EAC6_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            if (!isTargetVulnerable || data.distance_d2_d3.y > 7 || data.distance_d2_d3.x >= 58)
            {
                UpdateMovementWithWalkAnimation_1EAE0_8(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                CheckArea_1EB1E(frameInfo, ref enemy, controller);
            }
        }

        private void ChasePlayer_1EAB8_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_1EAC6_1(frameInfo, ref enemy, controller, ref data);
        }

        private void KeepSafeDistance_1E9CE_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // enemy.distance is the distance to reach. With no usable direction, Mr X idles
            // instead of walking.
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out Direction distanceDirection)
                || (distanceDirection == Direction.Invalid))
            {
                StayIdle_1E996_0(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                enemy.movingDinrection = (int)distanceDirection;
                TakeRandomDirection_1EAC6_1(frameInfo, ref enemy, controller, ref data);
            }
        }

        private void CircleAround_1E9BC_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // GetCirclingDirection reads its radius from data, so enemy.distance replaces the
            // measured manhattan distance in data for the rest of this frame.
            data.manhattanDistance_d0 = enemy.distance;
            Direction circlingDirection = controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)circlingDirection;
            TakeRandomDirection_1EAC6_1(frameInfo, ref enemy, controller, ref data);
        }

        private void Retreat_1EA8C_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // XOR 4 is the same as adding 4 and wrapping within 0 to 7. For example, 2 ^ 4 = 6 and
            // 5 ^ 4 = 1.
            enemy.movingDinrection = (int)direction ^ 4;
            UpdateMovementWithWalkAnimation_1EAE0_8(frameInfo, ref enemy, controller, ref data);
        }

        private void Approach_1EAA2_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // Here enemy.distance acts as a turn offset added to the target direction. For
            // example, direction 6 with distance 3 gives (6 + 3) & 7 = 1.
            enemy.movingDinrection = ((int)direction + enemy.distance) & 7;
            UpdateMovementWithWalkAnimation_1EAE0_8(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// After SetEnemyMode_5 updates the enemy, distances are measured again. The handler of
        /// whatever mode is now set runs in the same frame.
        /// </summary>
        private void SetEnemyMode5AndRepeat_1E8FC_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            ExecuteEnemyAction_1E8D8(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Every walking mode ends here. The move uses inertia with jump 2, and modeTimer is then
        /// spent as when idling.
        /// </summary>
        private void UpdateMovementWithWalkAnimation_1EAE0_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            const int jump = 2;

            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, jump);
            SubtractTimerAndCheckArea_1E9B2(frameInfo, ref enemy, controller);
        }

        private void GunFire_1E9EA_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            int precision;
            ref var game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;

            // x is cameraPosition.x plus the integer part of the 16.16 position. Both edge bands,
            // 48 to 56 and 264 to 272, are moved outward by halfScreenExtraWidth.
            int halfScreenExtraWidth = GameModel.HalfScreenExtraWidth;
            int x = game.cameraPosition.x + (item.position.x >> 16);

            bool isNearLeftEdge = (x > 48 - halfScreenExtraWidth) && (x <= 56 - halfScreenExtraWidth);
            bool isNearRightEdge = (x >= 264 + halfScreenExtraWidth) && (x < 272 + halfScreenExtraWidth);

            if (isNearLeftEdge || isNearRightEdge)
            {
                // The burst starts only when Mr X's y is within 8 of cameraPosition.y + 160, or
                // past it. Otherwise he keeps walking in direction 0.
                if ((game.cameraPosition.y + 160 - (item.position.y >> 16)) <= 8)
                {
                    InitGunFire_1EA4C(frameInfo, ref enemy, x);
                    return;
                }
                else
                {
                    precision = 0;
                }
            }
            else if (x <= 48 - halfScreenExtraWidth)
            {
                precision = 1;
            }
            else if (x >= 272 + halfScreenExtraWidth)
            {
                precision = 7;
            }
            else if (x <= 160)
            {
                precision = 7;
            }
            else
            {
                precision = 1;
            }

            // With halfScreenExtraWidth 0, x 30 gives 1, x 100 gives 7, x 200 gives 1 and x 290
            // gives 7. Inside a band but too far from the y limit, the direction is 0.
            enemy.movingDinrection = precision;

            UpdateMovementWithWalkAnimation_1EAE0_8(frameInfo, ref enemy, controller, ref data);
        }

        private void SubtractTimerAndCheckArea_1E9B2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // The pre-decrement allows N + 1 calls for a modeTimer of N. For example, 2 becomes 1,
            // then 0, then -1, and the re-plan happens on the third call.
            if (--enemy.modeTimer < 0)
            {
                CheckArea_1EB1E(frameInfo, ref enemy, controller);
            }
        }

        /// <summary>
        /// Re-plans: with nobody to fight Mr X wanders; a vulnerable target in his line (7 deep)
        /// is spanked under 58 across, further away it is shot at (chance RandomTimerMode_7_FF of
        /// 256) or Mr X steps out of its line; anything else picks a random mode.
        /// </summary>
        private void CheckArea_1EB1E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);

            EnemyController.CheckDistanceData data = new EnemyController.CheckDistanceData();
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
            {
                controller.SetEnemyMode_1(ref game, ref enemy);
                return;
            }

            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            if (!isTargetVulnerable || data.distance_d2_d3.y > 7)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            if (data.distance_d2_d3.x < 58)
            {
                loc_1EBA6(frameInfo, ref enemy, controller, ref data);
            }
            else if ((game.ScrambleNumber() & 0xFF) < enemy.RandomTimerMode_7_FF)
            {
                loc_1EB5E(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                loc_1EB72(frameInfo, ref enemy, controller, ref data);
            }
        }

        // Mode 9: after the delay set by loc_1EBA6 Mr X slaps a target still in reach (attack
        // mode 22), then idles; a target that got away makes him re-plan.
        private void Spank_1EAEE_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;

            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x >= 58)
            {
                CheckArea_1EB1E(frameInfo, ref enemy, controller);
                return;
            }

            // The delay counts down only while the target stays in reach. A modeTimer of T slaps
            // on the (T + 1)th frame.
            if (--enemy.modeTimer >= 0)
            {
                return;
            }

            // Mode 0 with timer 0 means that the next time this controller runs, StayIdle takes 0
            // to -1 and re-plans at once.
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.objectMode = 22;
            subItem.SetAnimation(AnimationId.i3A_NormalPunch);
            int enemyId = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
        }

        /// <summary>
        /// Opens fire from the edge band x (screen units) into the screen: one of the three
        /// bursts is picked at random. Each sets the start angle (enemySpecific_C0, an index of
        /// the 36-step table, 18 = straight ahead), the angle step per shot (abadedeSpecific_C2)
        /// and the burst length; a shot leaves every 8th frame.
        /// </summary>
        private void InitGunFire_1EA4C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, int x)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;

            subItem.IsFacingRight = x <= 160;
            enemy.mode = 0;
            // The 256 values of & 0xFF split 86/85/85 under % 3, so case 0 is very slightly the
            // most likely.
            switch ((game.ScrambleNumber() & 0xFF) % 3)
            {
                case 0:
                    // Straight ahead along the floor.
                    enemy.enemySpecific_C0 = 18;
                    enemy.abadedeSpecific_C2 = 0;
                    // A modeTimer of 64 gives nine shots, on 64, 56, and so on down to 0.
                    enemy.modeTimer = 64;
                    subItem.objectMode = 36;
                    subItem.SetAnimation(88);
                    break;
                case 1:
                    // Ahead and up into the screen at about 40 degrees.
                    enemy.enemySpecific_C0 = 22;
                    enemy.abadedeSpecific_C2 = 0;
                    enemy.modeTimer = 64;
                    subItem.objectMode = 38;
                    subItem.SetAnimation(90);
                    break;
                default:
                    // Sweeps from straight ahead up to straight into the screen.
                    enemy.enemySpecific_C0 = 18;
                    enemy.abadedeSpecific_C2 = 1;
                    // A modeTimer of 80 gives eleven shots. With a step of 1, the angle index runs
                    // from 18 to 28.
                    enemy.modeTimer = 80;
                    subItem.objectMode = 40;
                    subItem.SetAnimation(92);
                    break;
            }
        }

        /// <summary>
        /// Gunfire approach. Mode 10 walks at speed 32 towards an edge band. If the band is not
        /// reached first, modeTimer 100 ends the walk in a re-plan.
        /// </summary>
        private void loc_1EB5E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            enemy.mode = 10;
            enemy.movementSpeed = 32;
            enemy.modeTimer = 100;
        }

        private void loc_1EBA6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            enemy.mode = 9;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref frameInfo.EditableGameState, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
        }

        private void loc_1EB72(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            enemy.mode = 8;
            enemy.movementSpeed = 16;
            int direction = data.isTargetAbove_d1_1 ? 2 : 0;
            // When the target is almost level (a y distance of 1 or less), bit 1 of globalTimer
            // chooses instead of the target's side.
            if (data.distance_d2_d3.y <= 1)
            {
                direction = (int)((uint)game.globalTimer & 2);
            }
            // Doubling turns 0 into 0 and 2 into 4, so the sidestep direction is always 0 or 4.
            direction = direction + direction;
            enemy.movingDinrection = direction;
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref game, 15, 20);
        }
    }
}
