/*
 * Drives the Abadede boss each frame while it stands. UpdateMove resets a few per-frame fields and
 * lets hit and grab handling take over first. It then either answers an airborne target with an
 * uppercut or dispatches through a table of fourteen action methods indexed by enemy.mode. Walking
 * modes count modeTimer down, and once it goes negative CheckArea_12E4E re-measures the target and
 * picks the next attack by range, mostly by setting enemy.mode and modeTimer for a later frame.
 * Grab setups write flags into both the boss and the target character. With no target found, the
 * boss idles or walks toward a 128 distance, with a cheering sound on a 180-frame cooldown.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class AbadedeStandingController_12C00 : IEnemyMoveController
    {
        /// <summary>
        /// Indexed by enemy.mode from 0 to 13; each name's suffix matches its slot, so mode 9 runs
        /// loc_12DBA_9 and mode 13 (0xD) runs loc_12F88_D.
        /// </summary>
        private readonly EnemyController.EnemyActionMode[] enemyActions;
        /// <summary>
        /// Points at the most recently constructed instance, since every constructor call
        /// overwrites it.
        /// </summary>
        public static AbadedeStandingController_12C00 Instance;
        public AbadedeStandingController_12C00()
        {
            // Position in this array is the mode number stored in enemy.mode, so inserting or
            // reordering entries changes which action every stored mode runs.
            enemyActions = new EnemyController.EnemyActionMode[] {
                StayIdle_12D04_0,
                TakeRandomDirection_12D92_1 ,
                ChasePlayer_12D84_2         ,
                KeepSafeDistance_12D3C_3    ,
                CircleAround_12D2A_4        ,
                Retreat_12D58_5             ,
                Approach_12D6E_6            ,
		        SetEnemyMode5AndRepeat_12C8C_7,
                UpdateMovementWithWalkAnimation_12DAC_8,
                loc_12DBA_9     ,
                InitRun_12DD8_A ,
                Uppercut_12E06_B,
                InitJump_12E28_C,
                loc_12F88_D     
            };
            Instance = this;
		}
        /// <summary>
        /// Hit and grab handling comes first and ends the frame when it reports true; only then are
        /// the scratch fields set and the target measured.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            // Rewritten on every frame this runs, so the counter stays at 15 while this controller
            // is active.
            enemy.abadedeSpecificCounter_CC = 15;
            // Cooldown for the cheering sound. It ticks down here before the no-target paths test
            // it for zero and reset it to 180, so two sounds are at least 180 frames apart.
            if (enemy.bikerSpecialCounter_CB != 0)
                enemy.bikerSpecialCounter_CB--;
            // The boss is hittable while standing; both grab paths below clear this flag again.
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            // Vertical velocity is zeroed to keep the boss grounded; the anti-air test below reads
            // a nonzero velocity3.y on the target as airborne.
            item.velocity3.y = 0;
            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
                return;
            enemy.abadedeSpecific_C6 = 4;
            enemy.abadedeSpecific_C7 = 0;
            EnemyController.CheckDistanceData distanceData = default(EnemyController.CheckDistanceData);
            // A false result from this measurement sends the boss to the no-target path, which
            // retries with the flag set to false.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, true))
            {
                OnAllPlayersInactive_12C9A(frameInfo, ref enemy, controller);
                return;
            }
            // Facing is settled before any action, so attacks chosen below come out toward the
            // target.
            controller.UpdateOrientation(ref game, ref enemy, distanceData.isTargetToTheRight_d1_0);
            var isTargetVulnerable = false;
            var isTargetInTheAir = false;
            // Ref locals cannot be captured by a lambda, so the target's state comes back through
            // the two captured bools.
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) => {
                isTargetVulnerable = item.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                isTargetInTheAir   = item.velocity3.y != 0;
            });
            // Anti-air check. Example: C1 is 0 and a vulnerable target jumps in at 30 across and
            // 10 deep; 10 <= 14 and 30 < 45, so the uppercut fires this frame whatever mode was
            // active. At 45 across or 15 deep the mode table runs instead.
            if (enemy.abadedeSpecific_C1 == 0 
                && distanceData.distance_d2_d3.y <= 14 
                && isTargetVulnerable 
                && isTargetInTheAir 
                && distanceData.distance_d2_d3.x < 45) 
            {
                enemy.modeTimer = 0;
                Uppercut_12E06_B(frameInfo, ref enemy, controller, ref distanceData);
                return;
            }
            ExecuteEnemyAction_12C62(frameInfo, ref enemy, controller, ref distanceData);
        }
        private void ExecuteEnemyAction_12C62(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // An out-of-range mode only logs an error, and the boss does nothing else this frame.
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
                enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
            else Debug.LogError("Invalid Abadede enemy mode " + enemy.mode);
        }
        /// <summary>
        /// Reached when the first measurement fails. A retry with the other flag decides between
        /// plain idling, with the cheering sound on cooldown, and walking toward a 128 distance
        /// from the target.
        /// </summary>
        private void OnAllPlayersInactive_12C9A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
            {
                if (enemy.bikerSpecialCounter_CB == 0)
                {
                    enemy.bikerSpecialCounter_CB = 180;
                    AbadedeController_13954.PlayCheeringSound_13A34(frameInfo);
                }
                StayIdle_12D04_0(frameInfo, ref enemy, controller, ref data);
                return;
            }
            var targetObjectMode = 0;
            game.ActOnSubItem(enemy.homingTargetId, (ref GameModel game, ref SubItemModel subItem) => {
                targetObjectMode = subItem.objectMode;
            });
            // Target object modes 6 and 10 add the cheering sound before the same approach walk;
            // any other mode goes straight to the walk.
            if (targetObjectMode == 6 || targetObjectMode == 10)
            {
                loc_12CE2(frameInfo, ref enemy, controller, ref data);
                return;
            }
            loc_12CB8(frameInfo, ref enemy, controller, ref data);
        }
        private void loc_12CE2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Uses the same bikerSpecialCounter_CB as the idle branch, so the two paths share one
            // cooldown and cannot play back to back.
            if (enemy.bikerSpecialCounter_CB == 0)
            {
                enemy.bikerSpecialCounter_CB = 180;
                AbadedeController_13954.PlayCheeringSound_13A34(frameInfo);
            }
            loc_12CB8(frameInfo, ref enemy, controller, ref data);
        }
        private void loc_12CB8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
            // The walk or idle below decrements this to 1, so while this path repeats each frame
            // CheckArea_12E4E never runs from it.
            enemy.modeTimer = 2;
            Direction direction = Direction.Up_0;
            // Falls back to idling both when no direction is returned and when the returned
            // direction is Invalid.
            if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, 128, out direction) || direction == Direction.Invalid)
            {
                StayIdle_12D04_0(frameInfo, ref enemy, controller, ref data);
                return;
            }
            enemy.movingDinrection = (int)direction;
            // Slower than the 16 used by the mode 8 walk set in loc_12ED8.
            enemy.movementSpeed = 12;
            UpdateMovementWithWalkAnimation_12DAC_8(frameInfo, ref enemy, controller, ref data);
        }
        /// <summary>
        /// Mode 0: the boss stands with zero velocity while modeTimer runs down; once it passes
        /// below zero, CheckArea_12E4E picks the next action.
        /// </summary>
        private void StayIdle_12D04_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var item    = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            subItem.SetAnimation(AnimationId.i0_Standing);
            item.velocity2 = IntVector2Model.zero;
            SubtractTimerAndCheckArea_12D20(frameInfo, ref enemy, controller);
        }
        /// <summary>
        /// Mode 1, and the shared tail of modes 2 to 4: keeps walking on whatever movingDinrection
        /// already holds, but re-decides at once when a vulnerable target is nearly in line.
        /// Example: 4 deep and 150 across makes CheckArea_12E4E run now; 7 deep or 160 across lets
        /// the walk continue.
        /// </summary>
        private void TakeRandomDirection_12D92_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            var isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) => {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });
            if (isTargetVulnerable && data.distance_d2_d3.y <= 6 && data.distance_d2_d3.x < 160)
            {
                CheckArea_12E4E(frameInfo, ref enemy, controller);
                return;
            }
            UpdateMovementWithWalkAnimation_12DAC_8(frameInfo, ref enemy, controller, ref data);
        }
        private void ChasePlayer_12D84_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Points the walk at the target, then shares the early re-decide check of mode 1.
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_12D92_1(frameInfo, ref enemy, controller, ref data);
        }
        private void KeepSafeDistance_12D3C_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction;
            // enemy.distance is the spacing to reach; with no usable direction the boss idles
            // instead of walking.
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out direction) 
                || direction == Direction.Invalid)
            {
                StayIdle_12D04_0(frameInfo, ref enemy, controller, ref data);
                return;
            }
            enemy.movingDinrection = (int)direction;
            TakeRandomDirection_12D92_1(frameInfo, ref enemy, controller, ref data);
        }
        private void CircleAround_12D2A_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // The circling helper takes its radius through manhattanDistance_d0, so the measured
            // value is overwritten first; TakeRandomDirection_12D92_1 only reads distance_d2_d3,
            // which stays as measured.
            data.manhattanDistance_d0 = enemy.distance;
            enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            TakeRandomDirection_12D92_1(frameInfo, ref enemy, controller, ref data);
        }
        private void Retreat_12D58_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // XOR 4 flips the direction value to its opposite, so the boss walks away from the
            // target. Example: 1 becomes 5 and 6 becomes 2.
            enemy.movingDinrection = (int)controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data) ^ 4;
            UpdateMovementWithWalkAnimation_12DAC_8(frameInfo, ref enemy, controller, ref data);
        }
        private void Approach_12D6E_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // + binds before &, so this is (toward + enemy.distance) & 7: enemy.distance rotates
            // the heading and the mask wraps it. Example: toward 6 with distance 3 gives 9 & 7 =
            // 1.
            enemy.movingDinrection = (int)controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data) + enemy.distance & 7;
            UpdateMovementWithWalkAnimation_12DAC_8(frameInfo, ref enemy, controller, ref data);
        }
        private void SetEnemyMode5AndRepeat_12C8C_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            // After SetEnemyMode_5, the distances are re-measured and the table dispatched again,
            // so the new mode acts within this same frame.
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            ExecuteEnemyAction_12C62(frameInfo, ref enemy, controller, ref data);
        }
        private void UpdateMovementWithWalkAnimation_12DAC_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, 
            EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Mode 8 itself and the common tail of the walking modes: move with inertia, then
            // share the timer countdown with idle.
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
            SubtractTimerAndCheckArea_12D20(frameInfo, ref enemy, controller);
        }
        /// <summary>
        /// Mode 13, the grab, armed by loc_12E92 for the next dispatch. Below difficulty 4 it uses
        /// the front grab of GrabThrowOrHeadSmash_1302E; otherwise it tries a back grab, and a
        /// target that cannot be grabbed falls back to the range choice.
        /// </summary>
        private void loc_12F88_D(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game     = ref frameInfo.EditableGameState;
            ref var character= ref enemy.characterModel;
            ref var item     = ref character.itemModel;
            ref var subItem  = ref item.subItemModel;
            if (game.difficulty < 4)
            {
                GrabThrowOrHeadSmash_1302E(frameInfo, ref enemy, controller, ref data);
                return;
            }
            var shouldSkipGrab = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targetItem) => {
                // Grabbable only when vulnerable, in neither side of another grab, on the ground
                // and, with improvements on, out of invincibility; with improvements, animation
                // ids 74 and 75 (id / 2 == 37) before frame progress 20 also block the grab.
                shouldSkipGrab =
                    !(targetItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable)
                    && !targetItem.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)
                    && !targetItem.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)
                    && targetItem.velocity3.y == 0
                    && (!GameSessionConfiguration.data.hasImprovements || targetItem.invincibilityTimer <= 0))
                    || (GameSessionConfiguration.data.hasImprovements && targetItem.subItemModel.currentAnimationId / 2 == 37 && targetItem.subItemModel.currentAnimationFrameProgress < 20);
            });
            if (shouldSkipGrab)
            {
                loc_12EB4(frameInfo, ref enemy, controller, ref data);
                return;
            }
            // Copied into plain locals because the lambda cannot capture the ref local subItem.
            var isFacingRight = subItem.IsFacingRight;
            var attacker      = subItem.objectIndex;
            game.ActOnCharacter(enemy.homingTargetId, (ref GameModel game, ref CharacterModel character) => {
                ref var item = ref character.itemModel;
                ref var subItem = ref item.subItemModel;
                // The target takes the boss's facing for both its hit side and its own facing, so
                // it is held facing the same way as the boss.
                item.status1.SetFlag(ObjectStatus1.b0_WasHitFromRight, isFacingRight);
                item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, true);
                item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                character.attackerCharacterId = attacker;
                character.attackedCharacterId = -1;
                subItem.SetAnimation(AnimationId.iE_BeingBackGrabbed);
                subItem.objectMode = 14; // being back grabbed
                subItem.IsFacingRight = isFacingRight;
            });
            // The two sides of the grab are linked through ids: the target's attackerCharacterId
            // names the boss, the boss's attackedCharacterId names the target, and each unused
            // side is set to -1.
            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, true);
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            character.attackedCharacterId = enemy.homingTargetId;
            character.attackerCharacterId = -1;
            enemy.modeTimer = 6;
            enemy.mode = 0;
            controller.CheckGrab(frameInfo, ref character);
        }
        /// <summary>
        /// Picks an attack by range, tested in this order: manhattan &lt;= 60 punch setup (mode 9),
        /// across &lt;= 100 walk (mode 8), across &lt;= 130 jump (mode 12), manhattan &lt;= 180 run
        /// (mode 10), else walk. Example: 120 across, 150 manhattan gives the jump; 150 across, 170
        /// manhattan the run; 150 across, 200 manhattan the walk.
        /// </summary>
        private void loc_12EB4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            if (data.manhattanDistance_d0 <= 60)
            {
                loc_12F0C(frameInfo, ref enemy, controller);
            }
            else if (data.distance_d2_d3.x <= 100)
            {
                loc_12ED8(frameInfo, ref enemy, controller, ref data);
            }
            else if (data.distance_d2_d3.x <= 130)
            {
                loc_12F58(frameInfo, ref enemy, controller);
            }
            else if (data.manhattanDistance_d0 <= 180)
            {
                SetRunMode_12F26(frameInfo, ref enemy, controller);
            }
            else
            {
                loc_12ED8(frameInfo, ref enemy, controller, ref data);
            }
        }
        private void loc_12F0C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            enemy.mode = 9;
            // On a roll of 40 or less the choice goes to SetRandomEnemyMode; otherwise the punch
            // mode gets its short wind-up from loc_12F76.
            if (EnemyController.GetRandomValue_1(ref game, 0, 100) <= 40)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }
            loc_12F76(frameInfo, ref enemy, controller);
        }
        /// <summary>
        /// Mode 8: a walk at speed 16 on heading 0 or 4 only, lasting a random 15 to 20 frames
        /// before CheckArea_12E4E re-decides.
        /// </summary>
        private void loc_12ED8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game = ref frameInfo.EditableGameState;
            enemy.mode = 8;
            enemy.movementSpeed = 16;
            // Example: a target above gives 2, shifted to 4; below gives 0. Within 1 deep, bit 1
            // of globalTimer is used instead, so the heading depends on which two-frame slice the
            // call lands in.
            var directionFactor = data.isTargetAbove_d1_1 ? 2 : 0;
            if (data.distance_d2_d3.y <= 1)
                directionFactor = game.globalTimer & 2;
            directionFactor = directionFactor << 1;
            enemy.movingDinrection = directionFactor;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, 15, 20);
        }
        private void loc_12F58(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            enemy.mode = 12;
            // A roll at or under RandomTimerMode_7_FF keeps mode 12 with timer 0, so
            // InitJump_12E28_C decrements to -1 and jumps on the next dispatch; a higher roll
            // defers to SetRandomEnemyMode.
            if (EnemyController.GetRandomValue_1(ref game, 0, 100) <= enemy.RandomTimerMode_7_FF)
            {
                enemy.modeTimer = 0;
                return;
            }
            controller.SetRandomEnemyMode(ref game, ref enemy);
        }
        private void SetRunMode_12F26(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            enemy.mode = 10; // Run attack
            // Same gate against MinTimerMode_7_FE: low rolls arm the run's wind-up through
            // loc_12F76, higher ones defer to SetRandomEnemyMode.
            if (EnemyController.GetRandomValue_1(ref game, 0, 100) <= enemy.MinTimerMode_7_FE)
            {
                loc_12F76(frameInfo, ref enemy, controller);
                return;
            }
            controller.SetRandomEnemyMode(ref game, ref enemy);
        }
        private void loc_12F76(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            // Wind-up shared by modes 9 and 10, whose handlers count it down before acting.
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref game, 2, 2);
        }
        private void SubtractTimerAndCheckArea_12D20(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Pre-decrement: a timer of 0 becomes -1 and the decision runs this frame; a timer of
            // 2 decides on the third call.
            if ((--enemy.modeTimer) < 0)
                CheckArea_12E4E(frameInfo, ref enemy, controller);
        }
        /// <summary>
        /// Main decision point after a wait. It re-measures, then handles in order: no target
        /// (SetEnemyMode_0), manhattan over 184 (SetEnemyMode_6), a target that is not vulnerable
        /// (random mode), in line within 7 deep (loc_12E92), and 8 to 14 deep at 101 to 130 across
        /// (jump); anything else gets a random mode.
        /// </summary>
        private void CheckArea_12E4E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            EnemyController.CheckDistanceData distanceData = default(EnemyController.CheckDistanceData);
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, true))
            {
                controller.SetEnemyMode_0(ref game, ref enemy);
                return;
            }
            if (distanceData.manhattanDistance_d0 > 184)
            {
                controller.SetEnemyMode_6(ref game, ref enemy);
                return;
            }
            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) => {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });
            if (!isTargetVulnerable)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }
            if (distanceData.distance_d2_d3.y <= 7)
            {
                loc_12E92(frameInfo, ref enemy, controller, ref distanceData);
            }
            else if (distanceData.distance_d2_d3.y <= 14 
                && distanceData.distance_d2_d3.x > 100
                && distanceData.distance_d2_d3.x <= 130)
            {
                loc_12F58(frameInfo, ref enemy, controller);
            }
            else
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
            }
        }
        /// <summary>
        /// Front grab used below difficulty 4. After the grab test it links both characters, moves
        /// the boss beside the target, keeps it off the screen edges, sets facing and starts the
        /// grabbing animation. A 50/50 roll picks the gap, the next object mode and whether
        /// enemySpecific_C3 arms the throw countdown.
        /// </summary>
        private void GrabThrowOrHeadSmash_1302E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var game     = ref frameInfo.EditableGameState;
            ref var character= ref enemy.characterModel;
            ref var item     = ref character.itemModel;
            ref var subItem  = ref item.subItemModel;
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            var shouldSkipGrab = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targetItem) => {
                // Differs from the back-grab test: with improvements off, the target need not be
                // vulnerable.
                shouldSkipGrab =
                    !((!GameSessionConfiguration.data.hasImprovements || targetItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable))
                    && !targetItem.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)
                    && !targetItem.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)
                    && targetItem.velocity3.y == 0
                    && (!GameSessionConfiguration.data.hasImprovements || targetItem.invincibilityTimer <= 0))
                    || (GameSessionConfiguration.data.hasImprovements && targetItem.subItemModel.currentAnimationId / 2 == 37 && targetItem.subItemModel.currentAnimationFrameProgress < 20);
            });
            if (shouldSkipGrab)
            {
                loc_12EB4(frameInfo, ref enemy, controller, ref data);
                return;
            }
            game.ActOnSubItem(enemy.homingTargetId, (ref GameModel game, ref SubItemModel subItem) => {
                subItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                subItem.objectMode = 12; // being front grabbed
            });
            var throwToDirection = 0;
            // Example: a roll of 30 stands the boss 34 pixels off and arms a 22-frame countdown to
            // the throw in AbadedeThrowController_1323A; a roll of 70 stands it 50 off with no
            // countdown.
            if (EnemyController.GetRandomValue_1(ref game, 0, 100) < 50)
            {
                throwToDirection = 34;
                enemy.enemySpecific_C3 = 22;
            }
            else
            {
                throwToDirection = 50;
                enemy.enemySpecific_C3 = 0;
            }
            var isTargetToTheRight = data.isTargetToTheRight_d1_0;
            var attacker = subItem.objectIndex;
            var targetPosX_d0 = 0;
            var targetScreenPosition = IntVector2Model.zero;
            game.ActOnCharacter(enemy.homingTargetId, (ref GameModel game, ref CharacterModel character) => {
                ref var targettedItem    = ref character.itemModel;
                ref var targettedSubItem = ref targettedItem.subItemModel;
                targettedItem.status1.SetFlag(ObjectStatus1.b0_WasHitFromRight, !isTargetToTheRight);
                targettedItem.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, true);
                character.attackerCharacterId = attacker;
                character.attackedCharacterId = -1;
                // Retrieve some values to be used later
                targetPosX_d0 = targettedItem.position.x >> 16;
                targetScreenPosition = targettedSubItem.screenPosition;
            });
            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, true);
            character.attackedCharacterId = enemy.homingTargetId;
            character.attackerCharacterId = -1;
            // Screen offset from boss to target. Positions are 16.16 fixed point, so 131072 (2 <<
            // 16) adds 2 pixels to the vertical part before it becomes velocity2.y.
            targetScreenPosition = targetScreenPosition - subItem.screenPosition;
            targetScreenPosition.y += 131072;
            item.velocity2.y = targetScreenPosition.y;
            // Shortens the horizontal gap by throwToDirection pixels on the target's side.
            // Example: target 20 pixels right of the boss with 34 chosen gives -14, so the boss
            // moves 14 left and ends 34 pixels to the target's left.
            if (targetScreenPosition.x >= 0)
                targetScreenPosition.x -= throwToDirection << 16;
            else
                targetScreenPosition.x += throwToDirection << 16;
            item.position.x += targetScreenPosition.x;
            int abadedeX_d3 = item.position.x >> 16;
            // Edge test on cameraPosition.x plus the boss's whole-pixel x, against bounds 56 and
            // 264.
            int screenX_D3 = game.cameraPosition.x + abadedeX_d3;
            const int leftBoundary = 56;
            const int rightBoundary = 264;
            if (screenX_D3 <= leftBoundary)
            {
                // Near the left bound with the boss at or left of the target, the boss moves to
                // the target's right by the same gap; + binds before <<, so (targetPosX_d0 +
                // throwToDirection) << 16 rebuilds a fixed-point x. The right bound mirrors this.
                if (abadedeX_d3 <= targetPosX_d0)
                    item.position.x = targetPosX_d0 + throwToDirection << 16;
            }
            else if (screenX_D3 >= rightBoundary 
                && abadedeX_d3 >= targetPosX_d0)
            {
                item.position.x = targetPosX_d0 - throwToDirection << 16;
            }
            // The boss faces right when at or left of the target, and the target gets the opposite
            // facing, so the two face each other.
            var isFacingRight = (item.position.x >> 16) <= targetPosX_d0;
            subItem.IsFacingRight = isFacingRight;
            game.ActOnSubItem(character.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) => {
                subItem.IsFacingRight = !isFacingRight;
            });
            enemy.mode = 0;
            enemy.modeTimer = 0;
            // enemySpecific_C3 from the roll picks the follow-up: 22 leads to object mode 36, 0 to
            // 38.
            if (enemy.enemySpecific_C3 == 0)
            {
                subItem.objectMode = 38;
            }
            else
            {
                subItem.objectMode = 36; // throwing
            }
            subItem.SetAnimation(AnimationId.i30_Grabbing);
        }

        /// <summary>
        /// Mode 9, up close: after the short wind-up a punch (object mode 22) for a target within
        /// 45 across; farther, the boss decides again.
        /// </summary>
        private void loc_12DBA_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // The wait lasts while the pre-decremented timer stays at 0 or more; the punch also
            // needs the target within 7 deep.
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            if ((--enemy.modeTimer) >= 0)
                return;
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x >= 45)
            {
                CheckArea_12E4E(frameInfo, ref enemy, controller);
                return;
            }
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.objectMode = 22;
            subItem.SetAnimation(AnimationId.i3A_NormalPunch);
            var objectIndex = subItem.objectIndex;
            // objectIndex is copied out first because the scheduled lambda cannot capture the ref
            // local.
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm), 0);
        }
        /// <summary>
        /// Mode 10: after the short wind-up the run (object mode 44) starts; the run controller
        /// aims it and waits 8 frames before charging.
        /// </summary>
        private void InitRun_12DD8_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            if ((--enemy.modeTimer) >= 0)
                return;
            enemy.mode = 0;
            enemy.modeTimer = 8;
            subItem.objectMode = 44;
            subItem.SetAnimation(60);
        }
        /// <summary>
        /// Mode 11 and the anti-air answer: the uppercut (object mode 24) at once.
        /// </summary>
        private void Uppercut_12E06_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // No timer check, so it acts on the frame it is dispatched, which the anti-air path in
            // UpdateMove depends on.
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.objectMode = 24;
            subItem.SetAnimation(AnimationId.i40_ComboEndB);
            var objectIndex = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm), 0);
        }
        /// <summary>
        /// Mode 12: the jump attack (object mode 32), which aims itself at the nearest player.
        /// </summary>
        private void InitJump_12E28_C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            // With timer 0 from loc_12F58, this reaches -1 and jumps on the first dispatch.
            if ((--enemy.modeTimer) >= 0)
                return;
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.objectMode = 32;
            subItem.SetAnimation(AnimationId.i36_JumpForwardAttack);
        }
        /// <summary>
        /// Target in line: within 32 across the boss grabs it (mode 13, next frame); otherwise the
        /// choice goes by range.
        /// </summary>
        private void loc_12E92(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // The mode 13 grab runs on the next dispatch, where the target is checked again before
            // it is grabbed.
            if (data.distance_d2_d3.x <= 32)
            {
                enemy.mode = 13;
                enemy.modeTimer = 0;
                return;
            }
            loc_12EB4(frameInfo, ref enemy, controller, ref data);
        }
    }
}
