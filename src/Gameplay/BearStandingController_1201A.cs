/*
 * Runs a standing bear-type enemy once per frame. UpdateMove first handles hits and grabs, then
 * measures the distance to the players and faces the target. It then dispatches on enemy.mode
 * through a table of handlers. Movement handlers set movingDinrection and count modeTimer down.
 * When the timer runs out, CheckArea_1220E picks the next mode from the target's distance. The
 * attack modes wait out a random wind-up, then hand control over by setting the sub item's
 * objectMode and clearing the mode. A target in the air close by can trigger the uppercut at once.
 * The static Instance points at the last instance constructed.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class BearStandingController_1201A : IEnemyMoveController
    {
        /// <summary>
        /// Indexed directly by enemy.mode, so entry order is the mode numbering. CheckArea_1220E
        /// and select_attack assign 9, 10, 11 and 12 by number. Inserting or reordering entries
        /// would silently change which handler those modes reach.
        /// </summary>
        private readonly EnemyController.EnemyActionMode[] enemyActions;
        public static BearStandingController_1201A Instance;

        public BearStandingController_1201A() : base()
        {
            // Each entry is a delegate bound to this instance's method.
            this.enemyActions = new EnemyController.EnemyActionMode[]
            {
                new(this.StayIdle_120C8),
                new(this.TakeRandomDirection_1214C),
                new(this.ChasePlayer_12140),
                new(this.KeepSafeDistance_120FE),
                new(this.CircleAround_120EE),
                new(this.Retreat_12118),
                new(this.Approach_1212C),
                new(this.SetEnemyMode5AndRepeat_12090),
                new(this.UpdateMovementWithWalkAnimation_12166),
                new(this.InitPunchCombo_12172_9),
                new(this.Crunch_1219E_A),
                new(this.InitUppercut_121BC),
                new(this.Blitz_121E6),
            };
            // Overwritten by every construction, so it refers to whichever instance was built
            // last.
            Instance = this;
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            // While a hit or grab is being processed, the bear does nothing else this frame.
            if (controller.CheckHitsAndGrabs(frameInfo, ref character)) return;
            ref var item = ref character.itemModel;
            // Re-marked vulnerable every frame it stands, and kept on the ground by zeroing the
            // vertical offset.
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            item.velocity3.y = 0;

            var checkedData = new EnemyController.CheckDistanceData();
            // The check passes true here. On failure OnAllPlayersInactive_1209A retries with
            // false, and it handles both results itself.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkedData, true))
            {
                OnAllPlayersInactive_1209A(frameInfo, ref enemy, controller);
                return;
            }
            controller.UpdateOrientation(ref game, ref enemy, checkedData.isTargetToTheRight_d1_0);

            bool isTargetInTheAir = false;
            // A local function is used so the flag can be written from inside ActOnItem. The flag
            // keeps its false start value unless the callback runs.
            void onTaringInTheAir(ref GameModel game, ref ItemModel item) =>
                isTargetInTheAir = item.velocity3.y != 0;
            game.ActOnItem(enemy.homingTargetId, onTaringInTheAir);
            if (!isTargetInTheAir)
            {
                // Re-arms the single in-air check whenever the target is on the ground.
                enemy.enemySpecificCounter_C5 = 0;
                ExecuteEnemyAction_12068(frameInfo, ref enemy, controller, ref checkedData);
            }
            else if (enemy.enemySpecificCounter_C5 == 0 && checkedData.distance_d2_d3.x < 80 && checkedData.distance_d2_d3.y < 12)
            {
                // Set to 1 before rolling, so each target jump gets one roll at most. That single
                // roll happens only while the target is within 80 horizontally and 12 vertically.
                // Example: with RandomTimerMode_7_FF at 30, a roll of 0 to 29 makes the difference
                // negative and launches the uppercut. A roll of 30 or more keeps the normal mode.
                enemy.enemySpecificCounter_C5 = 1;
                // The roll is masked to its low byte before the comparison.
                var val = game.GetRandomValue_2(100) & 0xff;
                if (val - enemy.RandomTimerMode_7_FF < 0)
                {
                    // Cleared again so a later jump by the target can be answered after the
                    // uppercut.
                    enemy.enemySpecificCounter_C5 = 0;
                    Uppercut_121C2(frameInfo, ref enemy, controller, ref checkedData);
                }
                else
                {
                    ExecuteEnemyAction_12068(frameInfo, ref enemy, controller, ref checkedData);
                }
            }
            else
            {
                ExecuteEnemyAction_12068(frameInfo, ref enemy, controller, ref checkedData);
            }
        }

        private void ExecuteEnemyAction_12068(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // The range guard turns a bad mode into a logged error and a frame of no action,
            // instead of an index exception.
            if (enemy.mode >= 0 && enemy.mode < this.enemyActions.Length)
                this.enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
            else
                Debug.LogError($"Invalid R.Bear enemy mode {enemy.mode}");
        }

        /// <summary>
        /// This path is used when the strict check finds no target. It retries with the looser
        /// flag. If that finds someone, the bear turns toward them and walks to hold distance 128
        /// at speed 12, otherwise it idles.
        /// </summary>
        private void OnAllPlayersInactive_1209A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;

            var checkedData = new EnemyController.CheckDistanceData();
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkedData, false))
            {
                controller.UpdateOrientation(ref game, ref enemy, checkedData.isTargetToTheRight_d1_0);
                // Both branches below decrement this once, leaving it at 1. So while this path
                // runs every frame, the timer never goes negative and CheckArea_1220E is never
                // reached from here.
                enemy.modeTimer = 2;
                if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref checkedData, 128, out var move_direction0) || move_direction0 == Direction.Invalid)
                {
                    this.StayIdle_120C8(frameInfo, ref enemy, controller, ref checkedData);
                }
                else
                {
                    enemy.movingDinrection = (int)move_direction0;
                    enemy.movementSpeed = 12;
                    this.UpdateMovementWithWalkAnimation_12166(frameInfo, ref enemy, controller, ref checkedData);
                }
            }
            else
                this.StayIdle_120C8(frameInfo, ref enemy, controller, ref checkedData);
        }

        /// <summary>
        /// Mode 0 handler. It plays the standing animation, stops planar motion and counts the mode
        /// timer.
        /// </summary>
        private void StayIdle_120C8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            item.subItemModel.SetAnimation(AnimationId.i0_Standing);
            item.velocity2 = IntVector2Model.zero;
            this.SubtractTimerAndCheckArea_120E4(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Shared tail of the chase, keep-distance and circle modes. It keeps walking unless the
        /// target is vulnerable, within 6 vertically and under 160 horizontally. In that case it
        /// re-picks a mode at once through CheckArea_1220E, cutting the remaining timer short.
        /// </summary>
        private void TakeRandomDirection_1214C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;

            var playerVulualnerable = false;
            void onTargetting(ref GameModel game, ref ItemModel targettedItem) =>
                playerVulualnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);

            game.ActOnItem(enemy.homingTargetId, onTargetting);
            // Example: a vulnerable target at x 150, y 4 triggers an early re-pick. The same
            // target at x 160, or at y 7, lets the bear keep walking.
            if (!playerVulualnerable || data.distance_d2_d3.y > 6 || data.distance_d2_d3.x >= 160)
            {
                this.UpdateMovementWithWalkAnimation_12166(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                this.CheckArea_1220E(frameInfo, ref enemy, controller);
            }
        }

        private void ChasePlayer_12140(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)direction;
            this.TakeRandomDirection_1214C(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// enemy.distance is the range to hold. No usable direction means the bear idles this frame
        /// instead of moving.
        /// </summary>
        private void KeepSafeDistance_120FE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out var direction) || direction == Direction.Invalid)
            {
                this.StayIdle_120C8(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                enemy.movingDinrection = (int)direction;
                this.TakeRandomDirection_1214C(frameInfo, ref enemy, controller, ref data);
            }
        }

        private void CircleAround_120EE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // The wanted radius is passed into GetCirclingDirection through the shared data. That
            // overwrites the caller's measured distance for the rest of this frame.
            data.manhattanDistance_d0 = enemy.distance;
            enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            this.TakeRandomDirection_1214C(frameInfo, ref enemy, controller, ref data);
        }

        private void Retreat_12118(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // XOR with 4 flips the third bit of the direction value. Example: 2 becomes 6, and 5
            // becomes 1.
            enemy.movingDinrection = (int)direction ^ 4; // opposite;
            this.UpdateMovementWithWalkAnimation_12166(frameInfo, ref enemy, controller, ref data);
        }

        private void Approach_1212C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // Here enemy.distance is used as a direction offset, and & 7 wraps the sum. Example:
            // direction 6 plus offset 3 gives 9, which wraps to 1.
            enemy.movingDinrection = ((int)direction + enemy.distance) & 7; // currently selected move relative to orientation;
            this.UpdateMovementWithWalkAnimation_12166(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Picks a new mode, re-measures with the looser check, then runs the new mode's handler in
        /// the same frame, so no frame is spent in this mode.
        /// </summary>
        private void SetEnemyMode5AndRepeat_12090(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            ExecuteEnemyAction_12068(frameInfo, ref enemy, controller, ref data);
        }

        private void UpdateMovementWithWalkAnimation_12166(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Applies inertia with a step of 4 toward the current movingDinrection and speed, then
            // counts the timer.
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
            this.SubtractTimerAndCheckArea_120E4(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Returns to mode 0 with timer 0. If StayIdle_120C8 then runs, its first decrement reaches
        /// -1 and a new mode is chosen on that frame.
        /// </summary>
        private void ClearEnemyMode_12200(ref EnemyModel enemy)
        {
            enemy.abadedeSpecific_C2 = 0;
            enemy.mode = 0;
            enemy.modeTimer = 0;
        }

        private void InitUppercut_121BC(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // The timer is decremented before the test. Example: a timer of 3 goes 2, 1, 0, -1, so
            // the uppercut starts on the fourth call.
            if (0 > --enemy.modeTimer)
                this.Uppercut_121C2(frameInfo, ref enemy, controller, ref data);
        }

        private void Blitz_121E6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            if (0 <= --enemy.modeTimer)
                return;
            // Hands the bear over to object mode 32 with the throwing animation, and clears the
            // standing mode.
            subItem.objectMode = 32;
            subItem.SetAnimation(AnimationId.i36_IDfThrowing);
            this.ClearEnemyMode_12200(ref enemy);
        }

        /// <summary>
        /// Common countdown for idle and walking. Only when the timer drops below zero is a new
        /// mode chosen.
        /// </summary>
        private void SubtractTimerAndCheckArea_120E4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (0 > --enemy.modeTimer)
                this.CheckArea_1220E(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Decision ladder; the order of the checks matters. No target leads to mode 0 and a
        /// Manhattan distance over 184 to mode 6. More than 7 off the line leads to a crunch or a
        /// random mode. Otherwise the horizontal gap decides: 95 or more goes to loc_12268, under
        /// 40 to a grab attempt, and anything between to select_attack. Example: Manhattan 150, y
        /// 5, x 60 reaches select_attack and picks mode 9.
        /// </summary>
        private void CheckArea_1220E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;

            var checkedData = new EnemyController.CheckDistanceData();
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkedData, true))
                controller.SetEnemyMode_0(ref game, ref enemy);
            else if (checkedData.manhattanDistance_d0 > 184)
                controller.SetEnemyMode_6(ref game, ref enemy);
            else if (checkedData.distance_d2_d3.y > 7)
            {
                // From 110 Manhattan upward the random mode is certain. Below that, a roll under
                // MinTimerMode_7_FE chooses the crunch.
                if (checkedData.manhattanDistance_d0 >= 110 || ((game.GetRandomValue_2(100) & 0xff) - enemy.MinTimerMode_7_FE) >= 0)
                    controller.SetRandomEnemyMode(ref game, ref enemy);
                else
                {
                    enemy.mode = 10; // Crunch
                    InitModeTimer_122EA(frameInfo, ref enemy);
                }
            }
            else if (checkedData.distance_d2_d3.x >= 95)
                loc_12268(frameInfo, ref enemy, controller, ref checkedData);
            else if (checkedData.distance_d2_d3.x < 40)
                try_grab_player(frameInfo, ref enemy, controller, checkedData);
            else
                select_attack(frameInfo, ref enemy, checkedData);
        }

        /// <summary>
        /// The attack wind-up is drawn by GetRandomValue_1 from MinTimerMode_6_FC and
        /// RandomTimerMode_6_FD. The wind-up handlers count it down.
        /// </summary>
        private void InitModeTimer_122EA(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref frameInfo.EditableGameState, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
        }

        void try_grab_player(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, in EnemyController.CheckDistanceData checkedData)
        {
            var shouldSelectAttack = false;
            void onCheckingObstacle(ref GameModel game, ref ItemModel item)
            {
                // && binds tighter than ||, so the animation clause counts only when
                // hasImprovements is set. Dividing the animation id by 2 makes two neighbouring
                // ids both match.
                shouldSelectAttack = !item.status1.HasFlag(ObjectStatus1.b7_Vulnerable) // player is not vulnerable
                    || item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed) || item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)
                    || item.velocity3.y != 0 || item.invincibilityTimer != 0 // player is in the air, or invincibility
                    || GameSessionConfiguration.data.hasImprovements && item.subItemModel.currentAnimationId / 2 == (int)AnimationId.i25_ThrowBrokenBoundary
                    && item.subItemModel.currentAnimationFrameProgress < 20; // player in backdived aren't targettable
            }

            frameInfo.EditableGameState.ActOnItem(enemy.homingTargetId, onCheckingObstacle);
            if (shouldSelectAttack)
                select_attack(frameInfo, ref enemy, checkedData);
            else
                grab_player(frameInfo, ref enemy, controller, checkedData);
        }

        /// <summary>
        /// Chooses by horizontal gap: under 30 gives mode 11, 30 to 64 gives mode 9, and 65 and
        /// above gives mode 12. From CheckArea_1220E this last case only covers 65 to 94.
        /// </summary>
        void select_attack(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, in EnemyController.CheckDistanceData checkedData)
        {
            if (checkedData.distance_d2_d3.x < 30)
            {
                enemy.mode = 11; // InitUppercut
            }
            else if (checkedData.distance_d2_d3.x < 65)
            {
                enemy.mode = 9; // InitPunchCombo
            }
            else
            {
                enemy.mode = 12; // Blitz
            }
            InitModeTimer_122EA(frameInfo, ref enemy);
        }

        /// <summary>
        /// Links both sides of the grab. The bear's attackedCharacterId becomes the target, and the
        /// target's attackerCharacterId becomes the bear's objectIndex. Both sides' flags are set
        /// before CheckGrab runs.
        /// </summary>
        void grab_player(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, in EnemyController.CheckDistanceData checkedData)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            int objectIndex;
            bool isFacingRight;
            // Start grabbing
            isFacingRight = subItem.IsFacingRight;
            objectIndex = subItem.objectIndex;
            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, true);
            character.attackedCharacterId = enemy.homingTargetId;
            character.attackerCharacterId = -1;
            // The grab starts with a timer of 16, and mode 0 is restored so the bear is idle once
            // the grab ends.
            enemy.modeTimer = 16;
            enemy.mode = 0; // Reset enemy on grabbing

            // Set player animation in grab
            void onBeingGrabbed(ref GameModel game, ref CharacterModel character)
            {
                ref var item = ref character.itemModel;
                ref var subItem = ref item.subItemModel;
                // The target is turned to face the bear. WasHitFromRight is set exactly when the
                // bear faces left.
                item.status1.SetFlag(ObjectStatus1.b0_WasHitFromRight, !isFacingRight);
                item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, true);
                character.attackedCharacterId = -1;
                character.attackerCharacterId = objectIndex;

                subItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                subItem.objectMode = 12;
                subItem.IsFacingRight = !isFacingRight;
            }

            game.ActOnCharacter(enemy.homingTargetId, onBeingGrabbed);
            controller.CheckGrab(frameInfo, ref character);
        }

        /// <summary>
        /// Mode 9: after the wind-up the punch combo starts (object mode 22); the bear first runs
        /// in on the target.
        /// </summary>
        private void InitPunchCombo_12172_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            if (0 <= --enemy.modeTimer)
                return;
            subItem.objectMode = 22;
            subItem.SetAnimation(AnimationId.i1A_Dash);
            this.ClearEnemyMode_12200(ref enemy);
        }

        /// <summary>
        /// Mode 10: after the wind-up the crush jump starts (object mode 34) from its crouch.
        /// </summary>
        private void Crunch_1219E_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            if (0 <= --enemy.modeTimer)
                return;
            subItem.objectMode = 34;
            subItem.SetAnimation(6);
            this.ClearEnemyMode_12200(ref enemy);
        }

        /// <summary>
        /// The jumping uppercut (object mode 36), also the answer to a target in the air.
        /// </summary>
        private void Uppercut_121C2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            subItem.objectMode = 36;
            subItem.SetAnimation(AnimationId.i40_ComboEndB);
            this.ClearEnemyMode_12200(ref enemy);
            // The index is copied first because the ref local cannot be captured by the scheduled
            // lambda.
            int enemyId = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm, false), 0);
        }

        /// <summary>
        /// Target in line but 95 or more away: from on screen, the blitz dash (mode 12) when the
        /// roll of 0 to 99 falls under MinTimerMode_7_FE, else a random mode; off screen the bear
        /// circles in.
        /// </summary>
        private void loc_12268(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            if (!EnemyController.IsItemInScreenBounds_1A94C(ref game, ref enemy.characterModel.itemModel))
            {
                controller.SetEnemyMode_4(ref game, ref enemy);
                return;
            }
            // Same roll as elsewhere. Example: with MinTimerMode_7_FE at 40, rolls 0 to 39 start
            // the blitz wind-up.
            if (((game.GetRandomValue_2(100) & 0xff) - enemy.MinTimerMode_7_FE) >= 0)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }
            enemy.mode = 12; // Blitz
            InitModeTimer_122EA(frameInfo, ref enemy);
        }
    }
}
