/*
 * Drives a hovering enemy each frame. UpdateMove marks it vulnerable, lets hit and grab checks
 * take over first, turns it to face the target and then runs the action for enemy.mode from a
 * table of ten. Several actions choose a value for movingDinrection and end in
 * UpdateMovement_19E36_8, which turns that direction into a velocity and an animation, moves with
 * world collisions, hovers and counts modeTimer down. When the timer drops below zero, or mode 1
 * finds a level, vulnerable target in range, CheckArea_19E64 measures the players again and either
 * picks the next mode or starts an attack: drop throw, rocket kick or rocket punch. Each attack
 * resets mode to 0 and hands control on through subItem.objectMode.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class JetStandingController_19CE8 : IEnemyMoveController
    {
        /// <summary>
        /// Indexed by enemy.mode, so each entry's position is the mode number that selects it;
        /// ExecuteEnemyAction_19D0A rejects any mode outside 0 to 9.
        /// </summary>
        private readonly EnemyController.EnemyActionMode[] enemyActions;
        /// <summary>
        /// Eight directions, two signs each: entry 2*d is the y sign and entry 2*d+1 the x sign.
        /// Direction 0 is (y -1, x 0), 2 is (0, +1), 4 is (+1, 0) and 6 is (0, -1), with the odd
        /// directions as the diagonals between them, so XOR with 4 gives the reverse direction.
        /// </summary>
        private readonly int[] hoverDeltas_1A030 = { -1, 0, -1, 1, 0, 1, 1, 1, 1, 0, 1, -1, 0, -1, -1, -1 };
        /// <summary>
        /// Indexed by 2*direction, plus 1 when facing right; UpdateMovement_19E36_8 ORs that facing
        /// bit into the value read here to form nextAnimationId.
        /// </summary>
        private readonly int[] hoverAnimations_1A030 = {
            0, 0, 6, 2, 6, 2, 6, 2, 0,
            0, 2, 6, 2, 6, 2, 6
        };

        /// <summary>
        /// Written by the constructor, so it refers to the most recently constructed instance.
        /// </summary>
        public static JetStandingController_19CE8 Instance;

        public JetStandingController_19CE8()
        {
            enemyActions = new EnemyController.EnemyActionMode[]{
                StayIdle_19D6E_0,// 0
                TakeRandomDirection_19E00_1,// 1
                ChasePlayer_19DF2_2,// 2
                KeepSafeDistance_19DAA_3,// 3
                CircleAround_19D98_4,// 4
                Retreat_19DC6_5,// 5
                Approach_19DDC_6,// 6
                SetEnemyMode5AndRepeat_19D2C_7,// 7
                UpdateMovement_19E36_8,// 8
                RocketPunch_19E42_9// 9
            };

            Instance = this;
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;

            // The counter and the vulnerable flag are both refreshed before the hit check, so they
            // still hold on frames that return early.
            enemy.enemySpecificCounter_C5 = 20;
            FlagUtilities.SetFlag(ref character.itemModel.status1, ObjectStatus1.b7_Vulnerable, true);

            // A true result means hit or grab handling took this frame, so no movement or mode
            // logic runs.
            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            EnemyController.CheckDistanceData data = default;

            // If the full check finds no player, the fallback runs a second, non-full check and
            // heads for distance 128 instead of using the mode table.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, fullCheck: true))
            {
                OnAllPlayersInactive_19D3A(frameInfo, ref enemy, controller);
                return;
            }

            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
            
            ExecuteEnemyAction_19D0A(frameInfo, ref enemy, controller, ref data);
        }

        private void ExecuteEnemyAction_19D0A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // A mode outside the table only logs an error, and nothing else happens this frame.
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                Debug.LogError("Invalid Jet enemy mode " + enemy.mode);
            }
        }

        private void OnAllPlayersInactive_19D3A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            EnemyController.CheckDistanceData data = default;

            // Neither check found a player, so the jet hovers in place and keeps counting its
            // timer down.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false))
            {
                StayIdle_19D6E_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
            // Because this is reset to 2 every time the fallback runs, the decrement at the end of
            // the frame only reaches 1, so CheckArea_19E64 is never triggered while this path is
            // taken.
            enemy.modeTimer = 2;

            Direction directionToSafePosition;
            if(!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, 128, out directionToSafePosition) ||
                directionToSafePosition == Direction.Invalid)
            {
                StayIdle_19D6E_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            enemy.movingDinrection = (int)directionToSafePosition;
            // In UpdateMovement_19E36_8 a speed of 12 becomes 12 << 16 >> 4 = 49152, which is
            // three quarters of a pixel per frame in the 16.16 units where 131072 is 2 px.
            enemy.movementSpeed = 12;

            UpdateMovement_19E36_8(frameInfo, ref enemy, controller, ref data);
        }

        private void StayIdle_19D6E_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            // Only velocity2 is zeroed. Hover_1A060 and the timer still run, so an idling jet can
            // leave this mode once modeTimer drops below zero.
            item.subItemModel.SetAnimation(AnimationId.i0_Standing);
            item.velocity2 = IntVector2Model.zero;

            JetController_1A77E.Hover_1A060(frameInfo, ref enemy, controller);

            SubtractTimerAndCheckArea_19D8E(frameInfo, ref enemy, controller);
        }

        private void TakeRandomDirection_19E00_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;

            if ((game.ScrambleNumber() & 0xf) > 160)
            {
                UpdateMovement_19E36_8(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // Stays false unless the callback runs and finds the flag set, so a target that cannot
            // be looked up counts as not vulnerable.
            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId,
                (ref GameModel game, ref ItemModel targettedItem) =>
                {
                    isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                });

            // Attacking now requires all of these: a vulnerable target, the jet on screen, a
            // nonzero velocity3.y, a horizontal gap under 200 and a vertical gap of at most 7. If
            // any fails, the jet moves on in its stored direction.
            if (!isTargetVulnerable ||
                !EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item) ||
                item.velocity3.y == 0 ||
                data.distance_d2_d3.x >= 200 ||
                data.distance_d2_d3.y > 7)
            {
                UpdateMovement_19E36_8(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // Skips the modeTimer countdown and decides the next mode or attack at once.
            CheckArea_19E64(frameInfo, ref enemy, controller);
        }

        private void ChasePlayer_19DF2_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction directionToTarget = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // Modes 2, 3 and 4 only choose the direction and then share mode 1's logic, which
            // either attacks now or moves that way.
            enemy.movingDinrection = (int)directionToTarget;

            TakeRandomDirection_19E00_1(frameInfo, ref enemy, controller, ref data);
        }

        private void KeepSafeDistance_19DAA_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            Direction directionToSafeDistance;
            // enemy.distance takes the place of the 128 used by the fallback path.
            // UpdateMovement_19E36_8 sets enemy.distance to 1 whenever a move is blocked, which
            // also changes the distance used here.
            if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, enemy.distance, out directionToSafeDistance) ||
                directionToSafeDistance == Direction.Invalid)
            {
                StayIdle_19D6E_0(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                enemy.movingDinrection = (int)directionToSafeDistance;

                TakeRandomDirection_19E00_1(frameInfo, ref enemy, controller, ref data);
            }
        }

        private void CircleAround_19D98_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // enemy.distance reaches GetCirclingDirection through data.manhattanDistance_d0,
            // replacing the measured value. Mode 1's checks afterwards read only distance_d2_d3,
            // and CheckArea_19E64 measures again from scratch.
            data.manhattanDistance_d0 = enemy.distance;
            Direction directionToCircle = controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int)directionToCircle;

            TakeRandomDirection_19E00_1(frameInfo, ref enemy, controller, ref data);

        }

        private void Retreat_19DC6_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction directionToTarget = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // XOR 4 flips to the opposite of the eight directions: 2 becomes 6, 1 becomes 5 and 7
            // becomes 3.
            enemy.movingDinrection = (int)directionToTarget ^ 4;

            UpdateMovement_19E36_8(frameInfo, ref enemy, controller, ref data);
        }

        private void Approach_19DDC_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction directionToTarget = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // Adds enemy.distance to the direction index. UpdateMovement_19E36_8 keeps only the
            // low three bits, so target direction 7 with distance 1 gives 8 and moves as direction
            // 0.
            enemy.movingDinrection = (int)directionToTarget + enemy.distance;

            UpdateMovement_19E36_8(frameInfo, ref enemy, controller, ref data);
        }
               
        private void SetEnemyMode5AndRepeat_19D2C_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            // After the mode change, the distance data is refreshed without the full check and the
            // new mode runs in this same frame, so switching costs no idle frame.
            controller.SetEnemyMode_5(ref game, ref enemy);

            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);

            ExecuteEnemyAction_19D0A(frameInfo, ref enemy, controller, ref data);
        }


        private void UpdateMovement_19E36_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            int x;
            // Only the low three bits count, giving directions 0 to 7; doubling the value turns it
            // into the index of that direction's y sign in hoverDeltas_1A030.
            int d4 = enemy.movingDinrection & 7;
            d4 += d4;

            // Computes speed * 65536 / 16, so movementSpeed counts sixteenths of a pixel per
            // frame; for example, 12 gives 49152.
            int d1 = enemy.movementSpeed << 16 >> 4;
            int checker = 0;
            // Only the sign of each table entry matters. Each nonzero axis gets the full d1, so
            // diagonal moves are not scaled down.
            int delta = hoverDeltas_1A030[d4];
            if (delta != 0)
            {
                if (delta <= 0)
                {
                    checker = -d1;
                }
                else
                {
                    checker = d1;
                }
            }
            item.velocity2.y = checker;

            checker = 0;
            delta = hoverDeltas_1A030[d4 + 1];
            if (delta != 0)
            {
                if (delta <= 0)
                {
                    checker = -d1;
                }
                else
                {
                    checker = d1;
                }
            }
            item.velocity2.x = checker;

            checker = 0;

            if (subItem.IsFacingRight)
            {
                checker = 1;
            }

            // Example: direction 1 facing right reads index 3, value 2, and stores 2 | 1 = 3;
            // facing left it reads index 2, value 6, and stores 6.
            d4 += checker;
            x = hoverAnimations_1A030[d4];
            checker |= x;
            subItem.nextAnimationId = checker;

            // The position is saved before the collision-checked move so that a blocked move can
            // be detected afterwards.
            IntVector2Model position = item.position;

            controller.UpdatePositionAndCheckWorldCollisions(ref frameInfo.EditableGameState, ref enemy.characterModel, out _, out _);

            if (position.x == item.position.x &&
                position.y == item.position.y)
            {
                // A move that changed neither coordinate sets enemy.distance to 1, which modes 3,
                // 4 and 6 read as their distance or direction offset.
                enemy.distance = 1;
            }

            JetController_1A77E.Hover_1A060(frameInfo, ref enemy, controller);

            SubtractTimerAndCheckArea_19D8E(frameInfo, ref enemy, controller);
        }

        private void SubtractTimerAndCheckArea_19D8E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Decrements before testing, so a timer of N lets N calls pass and runs
            // CheckArea_19E64 on the next; a timer of 0 triggers it immediately.
            if(-- enemy.modeTimer < 0)
            {
                CheckArea_19E64(frameInfo, ref enemy, controller);
            }
        }

        private bool IsTargetGrabbable(in GameModel game, in EnemyModel enemy)
        {
            // Without the improvements option, every target counts as grabbable; with it, a target
            // whose invincibilityTimer is above zero does not.
            if (!GameSessionConfiguration.data.hasImprovements)
            {
                return true;
            }

            int targetId = enemy.homingTargetId;
            // Stays false unless the callback runs, so a target that cannot be looked up counts as
            // not grabbable.
            bool isGrabbable = false;
#pragma warning disable CS9087 // This returns a parameter by reference but it is not a ref parameter
            game.ObserveItem(targetId, (in GameModel game, in ItemModel item) =>
            {
                isGrabbable = item.invincibilityTimer <= 0;
            });
#pragma warning restore CS9087 // This returns a parameter by reference but it is not a ref parameter

            return isGrabbable;
        }

        private void CheckArea_19E64(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;

            // An off-screen jet goes through SetEnemyMode_4 before any distance is measured.
            if (!EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item))
            {
                controller.SetEnemyMode_4(ref game, ref enemy);
                return;
            }

            // Measured again with the full check instead of taking the caller's data, so values
            // changed earlier in the frame, such as mode 4's manhattan distance, have no effect
            // here.
            EnemyController.CheckDistanceData data = default;
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, fullCheck: true))
            {
                controller.SetEnemyMode_0(ref game, ref enemy);
                return;
            }

            // The checks run in this order, and each one that matches ends the decision. Example:
            // manhattan distance 20, vertical gap 3, horizontal gap 17, aggressiveness 1, target
            // vulnerable and grabbable. The first grab test fails because 20 is not under 16, the
            // vertical and vulnerability test passes, and the second grab test succeeds because 17
            // is under 24, so the result is a drop throw.
            if (data.manhattanDistance_d0 > 184)
            {
                controller.SetEnemyMode_6(ref game, ref enemy);
                return;
            }

            // When the manhattan distance is very short, an aggressive jet drops on the target
            // even before the vertical gap and vulnerability are checked.
            if (enemy.enemyAgressiveness >= 1 &&
                data.manhattanDistance_d0 < 16 &&
                IsTargetGrabbable(in game, in enemy))
                {
                InitDropThrow_19F8A(frameInfo, ref enemy, controller);
                return;
            }

            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId,
                (ref GameModel game, ref ItemModel item) =>
                {
                    isTargetVulnerable = item.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                });

            // A vertical gap above 7 or a target that is not vulnerable rules out an attack, so a
            // random mode is chosen instead.
            if (data.distance_d2_d3.y > 7 ||
                !isTargetVulnerable)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            if (enemy.enemyAgressiveness >= 1&&
                data.distance_d2_d3.x < 24 &&
                IsTargetGrabbable(in game, in enemy))
            {
                InitDropThrow_19F8A(frameInfo, ref enemy, controller);
                return;
            }

            // With velocity3.y at zero, no rocket attack is started and a random mode follows.
            if (item.velocity3.y == 0)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            if (data.distance_d2_d3.x < 200)
            {
                loc_19F0A(frameInfo, ref enemy, controller, data);
            }
            else
            {
                loc_19ED6(frameInfo, ref enemy, controller, ref data);
            }
        }

        /// <summary>
        /// Mode 9: he hovers in place, facing the target, until the wind-up timer runs out and
        /// then launches the rocket punch.
        /// </summary>
        private void RocketPunch_19E42_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            item.velocity2 = IntVector2Model.zero;
            JetController_1A77E.Hover_1A060(frameInfo, ref enemy, controller);

            // Decrements before testing, so a wind-up timer of 3 hovers on three calls (2, 1, 0)
            // and launches on the fourth.
            if (--enemy.modeTimer >= 0)
            {
                return;
            }

            InitRocketPunch(frameInfo, ref enemy);
        }

        /// <summary>
        /// Starts the flying rocket punch (mode 22): speed 2 px per frame, which the punch raises
        /// every frame, for at most 60 frames.
        /// </summary>
        public static void InitRocketPunch(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // With mode cleared, the next time this controller's table runs it starts at mode 0.
            enemy.mode = 0;
            enemy.modeTimer = 60;
            item.velocity.x = 131072;
            item.velocity2 = IntVector2Model.zero;
            subItem.SetAnimation(0x2A);
            subItem.objectMode = 22;
            // Copied into a local because a ref local such as subItem cannot be captured by the
            // scheduled lambda.
            int objectIndex = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE27", AudioEffect.Channel.sfx, false), 0);
        }

        /// <summary>
        /// Drops straight down onto a target right below him (mode 40); the drop controller grabs
        /// it on landing.
        /// </summary>
        private void InitDropThrow_19F8A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // With mode and timer both cleared, the next run of this controller starts at mode 0
            // with the timer already at zero, so its first idle frame runs CheckArea_19E64.
            enemy.mode = 0;
            enemy.modeTimer = 0;
            item.velocity = IntVector2Model.zero;
            item.velocity2 = IntVector2Model.zero;
            subItem.SetAnimation(AnimationId.i22_Fall);
            subItem.objectMode = 40;
        }

        /// <summary>
        /// Target level with him and under 200 away: close targets get the rocket kick, farther
        /// ones the rocket punch after a wind-up of MinTimerMode_6_FC frames.
        /// </summary>
        private void loc_19F0A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (data.distance_d2_d3.x < 64)
            {
                // Rocket kick: mode and timer are cleared as for the other attacks, and objectMode
                // 30 with animation 0x2C takes over.
                enemy.mode = 0;
                enemy.modeTimer = 0;
                item.velocity2 = IntVector2Model.zero;
                subItem.SetAnimation(0x2C);
                subItem.objectMode = 30;
                return;
            }

            // Mode 9 selects RocketPunch_19E42_9, which hovers until this timer drops below zero.
            enemy.mode = 9;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
        }

        /// <summary>
        /// Target level with him but 200 or more away: he chases it instead of attacking.
        /// </summary>
        private void loc_19ED6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            controller.SetEnemyMode_2(ref frameInfo.EditableGameState, ref enemy);
        }
    }
}
