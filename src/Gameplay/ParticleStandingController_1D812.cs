/*
 * Runs one standing particle enemy each frame. UpdateMove marks it vulnerable and stops early on
 * hits or grabs. Otherwise it faces the target and dispatches through a table indexed by
 * enemy.mode. Movement modes store a direction in movingDinrection. Some then wait on
 * CheckArea_1DAC0; others start a hop through UpdateMovement_1DC8C, which turns the direction into
 * velocity and switches to hop mode 9 or 10. A hop ends in mode 1 with a modeTimer countdown. When
 * the countdown runs out, CheckArea_1DAC0 picks the next mode by distance: a spike throw (modes
 * 0xB to 0xD), a laser blast or a random mode. Spike modes count down, then build a linked chain
 * of four sub-items.
 */
namespace Sor2NewEra.Gameplay
{
using UnityEngine;

public partial class ParticleStandingController_1D812 : IEnemyMoveController
    {
        /// <summary>
        /// Each constructor call overwrites this with the newest instance, so it always refers to
        /// the last controller built.
        /// </summary>
        public static ParticleStandingController_1D812 Instance;

        /// <summary>
        /// The index into this array is the mode number itself. For example, enemy.mode 0xB runs
        /// InitForwardSpikeBall_1D92C_B and mode 10 runs BigHop_1DA58_A.
        /// </summary>
        readonly EnemyController.EnemyActionMode[] enemyActions;

        /// <summary>
        /// Holds (dy, dx) pairs for directions 0 to 7, going clockwise from up;
        /// UpdateMovement_1DC8C reads entry dir*2 for y and dir*2+1 for x. With eight entries, XOR
        /// 4 gives the opposite direction, for example 1 (up right) becomes 5 (down left).
        /// </summary>
        readonly int[] hoppDirections = {
            -1,  0, // up
            -1,  1, // up right
             0,  1, // right
             1,  1, // down right
             1,  0, // down
             1, -1, // down left
             0, -1, // left
            -1, -1, // up left
        };

        public ParticleStandingController_1D812()
        {
            // The entries must stay in mode-number order, because the mode values written
            // elsewhere (0, 1, 6, 7, 9, 10, 0xB to 0xD) are used as direct indexes into this
            // table.
            enemyActions = new EnemyController.EnemyActionMode[]
            {
                StayIdle_1D86C_0,
                TakeRandomDirection_1D8FA_1,
                ChasePlayer_1D8EC_2,
                KeepSafeDistance_1D8A4_3,
                CircleAround_1D892_4,
                Retreat_1D8C0_5,
                Approach_1D8D6_6,
                SetEnemyMode5AndRepeat_1D85E_7,
                UpdateMovementWithWalkAnimation_1D924_8,
                SmallHop_1DA08_9,
                BigHop_1DA58_A,
                InitForwardSpikeBall_1D92C_B,
                InitUpSpikeBall_1D970_C,
                InitRoundSpikeBall_1D9B4_D,
            };

            // Set only after the table is filled, so the published instance is always ready to
            // dispatch.
            Instance = this;
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel self = ref enemy.characterModel;

            // Refreshed every frame from MinTimerMode_7_FE, before any early return.
            enemy.abadedeSpecificTargetId_C8 = enemy.MinTimerMode_7_FE;

            // Set every frame before the hit check. TakeRandomDirection_1D8FA_1 and
            // CheckArea_1DAC0 read this same flag on the target to decide whether it can be
            // attacked.
            self.itemModel.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);

            // When this returns true, no mode action runs this frame and the enemy's mode is left
            // unchanged.
            if (controller.CheckHitsAndGrabs(frameInfo, ref self))
                return;

            EnemyController.CheckDistanceData data = new EnemyController.CheckDistanceData();
            // Orientation changes only when a target was found, but the same data is still passed
            // to the mode action below.
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
                controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);

            ExecuteEnemyAction_1D834(frameInfo, ref enemy, controller, ref data);
        }

        void ExecuteEnemyAction_1D834(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // An out-of-range mode only logs an error. The mode stays the same, so the same error
            // repeats on every frame.
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
                return;
            }

            Debug.LogError("Invalid Particle enemy mode "+enemy.mode);
        }

        // Standing, Standing (with pose change)
        void StayIdle_1D86C_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            // The standing animation and zero velocity2 are set first; CheckArea_1DAC0 may then
            // replace the animation or the mode.
            item.subItemModel.SetAnimation(AnimationId.i0_Standing);

            // Because CheckArea_1DAC0 runs at the end of every idle frame, an idle enemy
            // re-evaluates its next move on each frame.
            item.velocity2 = IntVector2Model.zero;

            // loc_1D896

            CheckArea_1DAC0(frameInfo, ref enemy, controller);
        }

        // Hopping, Hopping (with pose change)
        void TakeRandomDirection_1D8FA_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;

            bool isTargetVulnerable = false;

            // A negative homingTargetId leaves isTargetVulnerable false, so the stay-in-place test
            // below fails and the enemy hops.
            if (enemy.homingTargetId >= 0)
            {
                game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) => {
                    isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
                });
            }
            // loc_1D91C

            if (!IsOffscreen_10F3E(frameInfo, ref enemy, controller) && item.velocity3.y == 0 && isTargetVulnerable && data.distance_d2_d3.y <= 7 && data.distance_d2_d3.x < 220)
            {
                // The enemy stops only when it is on screen, on the floor (velocity3.y 0), the
                // target is vulnerable, and the target is at most 7 away vertically and under 220
                // horizontally. That is the range in which CheckArea_1DAC0 can choose an attack.
                CheckArea_1DAC0(frameInfo, ref enemy, controller);
                return;
            }
            // loc_1D924

            UpdateMovementWithWalkAnimation_1D924_8(frameInfo, ref enemy, controller, ref data);
        }

        // Hopping, Hopping (with pose change)
        void ChasePlayer_1D8EC_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Chasing shares the stop-or-hop test of mode 1; the only difference is that the
            // direction points at the target first.
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);

            enemy.movingDinrection = (int)direction;

            TakeRandomDirection_1D8FA_1(frameInfo, ref enemy, controller, ref data);
        }

        // Acting as if it was random direction mode (2)
        void KeepSafeDistance_1D8A4_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Falls back to idle when CheckDirectionToReachDistance gives no direction or gives
            // Direction.Invalid. enemy.distance is the distance it tries to keep.
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out Direction direction) || direction == Direction.Invalid)
            {
                // loc_1D896

                StayIdle_1D86C_0(frameInfo, ref enemy, controller, ref data);

                return;
            }
            // loc_1D8B4

            enemy.movingDinrection = (int)direction;

            TakeRandomDirection_1D8FA_1(frameInfo, ref enemy, controller, ref data);
        }

        // Acting as if it was random direction mode (2)
        void CircleAround_1D892_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Overwrites the measured Manhattan distance with enemy.distance before
            // GetCirclingDirection reads it. The changed data is then passed on to the hop code.
            data.manhattanDistance_d0 = enemy.distance;

            enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);

            TakeRandomDirection_1D8FA_1(frameInfo, ref enemy, controller, ref data);
        }

        // Hopping, Hopping (with pose change)
        void Retreat_1D8C0_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);

            // XOR 4 turns the chase direction into its opposite in the eight-step compass. For
            // example, right (2) becomes left (6).
            enemy.movingDinrection = (int)direction ^ 0x4;

            UpdateMovementWithWalkAnimation_1D924_8(frameInfo, ref enemy, controller, ref data);
        }

        // Hopping, Hopping (with pose change)
        void Approach_1D8D6_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);

            // Rotates the chase direction clockwise by enemy.distance steps, wrapped by & 7. For
            // example, left (6) with distance 3 gives 9 & 7 = 1, which is up right.
            enemy.movingDinrection = ((int)direction + enemy.distance) & 0x7;

            UpdateMovementWithWalkAnimation_1D924_8(frameInfo, ref enemy, controller, ref data);
        }

        // Acting as if it was mode 5
        void SetEnemyMode5AndRepeat_1D85E_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            // After the mode change, distances are measured again and the new mode's action is
            // dispatched in the same frame, so no frame is spent in this mode.
            controller.SetEnemyMode_5(ref game, ref enemy);

            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);

            ExecuteEnemyAction_1D834(frameInfo, ref enemy, controller, ref data);
        }

        // Hopping, Hopping (with pose change)
        void UpdateMovementWithWalkAnimation_1D924_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // loc_1D9BA

            UpdateMovement_1DC8C(frameInfo, ref enemy, controller, ref data);

            // UpdateMovement_1DC8C has already switched to hop mode 9 or 10. If the timer runs out
            // here, CheckArea_1DAC0 can replace that mode in the same frame.
            SubtractTimerAndCheckArea_1D888(frameInfo, ref enemy, controller);
        }

        // Attack, Attack
        void InitForwardSpikeBall_1D92C_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            GameController gameController = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Uses pre-decrement, so the spikes appear on the frame modeTimer drops below zero.
            // The delay comes from the random value set by loc_1DB8A or loc_1DBDA.
            if (--enemy.modeTimer >= 0)
                return;

            // The chain needs four free sub-item slots. With fewer free slots the enemy
            // re-evaluates through CheckArea_1DAC0 instead of throwing.
            if (gameController.GetNumberOfFreeSubItemSlots(ref game) < 4)
            {
                CheckArea_1DAC0(frameInfo, ref enemy, controller);
                return;
            }

            InitSpikeBall_1D9F0_D(frameInfo, ref enemy, controller, ref data);

            // Mode 0 with timer 0 sends the enemy back to idle, which runs CheckArea_1DAC0 on the
            // next frame.
            enemy.mode = 0;
            enemy.modeTimer = 0;

            subItem.objectMode = 24;

            subItem.SetAnimation(48);

            // loc_1DA04
            int enemyId = subItem.objectIndex;

            // enemyId is copied into a plain local because a ref local such as subItem cannot be
            // captured by a lambda.
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE52", AudioEffect.Channel.sfxBgm, false), 0);
        }

        // Attack, Attack
        void InitUpSpikeBall_1D970_C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            GameController gameController = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (--enemy.modeTimer >= 0)
                return;

            // Same slot requirement as the forward spike: InitSpikeBall_1D9F0_D allocates four
            // slots.
            if (gameController.GetNumberOfFreeSubItemSlots(ref game) < 4)
            {
                CheckArea_1DAC0(frameInfo, ref enemy, controller);
                return;
            }

            InitSpikeBall_1D9F0_D(frameInfo, ref enemy, controller, ref data);

            enemy.mode = 0;
            enemy.modeTimer = 0;

            // Differs from the forward spike only in objectMode 26 and animation 50.
            subItem.objectMode = 26;

            subItem.SetAnimation(50);

            // loc_1DA9A
            int enemyId = subItem.objectIndex;

            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE52", AudioEffect.Channel.sfxBgm, false), 0);
        }

        // Attack, Attack
        void InitRoundSpikeBall_1D9B4_D(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            GameController gameController = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (--enemy.modeTimer >= 0)
                return;

            if (gameController.GetNumberOfFreeSubItemSlots(ref game) < 4)
            {
                CheckArea_1DAC0(frameInfo, ref enemy, controller);
                return;
            }

            InitSpikeBall_1D9F0_D(frameInfo, ref enemy, controller, ref data);

            enemy.mode = 0;
            // Unlike the other two spikes, the round spike gets modeTimer 0x200 (512) and
            // direction 0 (up), and plays no sound.
            enemy.modeTimer = 0x200;
            enemy.movingDinrection = 0;

            subItem.objectMode = 28;

            subItem.SetAnimation(54);
        }

        // Private method
        void InitSpikeBall_1D9F0_D(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            GameController gameController = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // The chain starts at the enemy's own sub-item. Each pass links the previous link to a
            // new slot through referencedObjectId, so the result is a list of four spikes whose
            // last link holds -1.
            int subItemId = subItem.objectIndex;
            int entityId = subItem.entityType;

            IntVector2Model position = item.position;

            bool isFacingRight = subItem.IsFacingRight;

            for (int i = 0; i < 4; ++i)
            {
                // Callers have already checked that at least four slots are free before this loop
                // runs.
                int subItemSlot = gameController.GetFreeSubItemSlot(ref game);

                // subItemSlot is a fresh local on each pass, so every lambda uses that pass's
                // slot.
                game.ActOnSubItem(subItemId, (ref GameModel game, ref SubItemModel subItem) => {
                    subItem.referencedObjectId = subItemSlot;
                });

                subItemId = subItemSlot;

                game.ActOnSubItem(subItemSlot, (ref GameModel game, ref SubItemModel subItem) => {
                    subItem.pack = ContentPacks.OriginalPackHash;
                    subItem.entityType = entityId;
                    subItem.ignoreRendering = false;
                    subItem.objectMode = 2;
                    subItem.currentAnimationId = -1;

                    // Positions are 16.16 fixed point. The net x offset is +10 px when facing left
                    // and -10 px when facing right; every link starts 68 px above the body.
                    subItem.screenPosition = position;

                    subItem.screenPosition.x += 655360; // 10.0

                    if (isFacingRight)
                        subItem.screenPosition.x -= 1310720; // -20.0
                    subItem.screenPosition.y -= 4456448; // -68.0

                    subItem.referencedObjectId = -1;
                    // Only the first link gets animation 30; links 2 to 4 get animation 28.
                    subItem.SetAnimation(i == 0 ? 30 : 28);
                });
            }
        }

        // DecrementTimerAndCheckArea
        void SubtractTimerAndCheckArea_1D888(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Pre-decrement means a timer already at 0 triggers CheckArea_1DAC0 at once.
            if (--enemy.modeTimer < 0)
                CheckArea_1DAC0(frameInfo, ref enemy, controller);
        }

        void CheckArea_1DAC0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel self = ref enemy.characterModel;

            // Standing is set first. Every branch below either keeps it or replaces it through a
            // mode change.
            self.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);

            if (IsOffscreen_10F3E(frameInfo, ref enemy, controller))
            {
                // Leaving the visible band (see IsOffscreen_10F3E) always hands the enemy to mode
                // 6, before any distance check.
                controller.SetEnemyMode_6(ref game, ref enemy);
                return;
            }

            EnemyController.CheckDistanceData data = new EnemyController.CheckDistanceData();
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
            {
                // With no target found, the enemy goes to mode 1.
                controller.SetEnemyMode_1(ref game, ref enemy);
                return;
            }

            // On its last life with health 0x10 (16) or less, an enemy with aggressiveness 4 or
            // more uses ParticleClearController_1DD7E when within Manhattan distance 30. Otherwise
            // it gets mode 2.
            if (enemy.enemyAgressiveness >= 4 && self.lives == 0 && self.health <= 0x10)
            {
                if (data.manhattanDistance_d0 <= 30)
                    ParticleClearController_1DD7E.Update(frameInfo, ref enemy, controller);
                else
                    controller.SetEnemyMode_2(ref game, ref enemy);
                return;
            }

            // There is no return here, so the band checks below still run and can set another mode
            // after mode 6.
            if (data.manhattanDistance_d0 > 184)
                controller.SetEnemyMode_6(ref game, ref enemy);

            // 1DB56 loc_1DB56
            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) => {
                isTargetVulnerable = item.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });

            int distanceX = data.distance_d2_d3.x;
            // The distance bands, for a target within 7 vertically and vulnerable, are: x under 86
            // gives a close spike, 86 to 119 the forward spike, and 120 to 219 the laser if
            // aggressiveness is 2 or more. Anything else gives a random mode. For example, x = 100
            // gives mode 0xB.
            if (data.distance_d2_d3.y > 7 || isTargetVulnerable == false)
            {
                controller.SetRandomEnemyMode(ref game, ref enemy);
                return;
            }

            // loc_1DB8A
            else if (distanceX < 86)
            {
                loc_1DB8A(frameInfo, ref enemy, controller, ref data);
            }
            else if (distanceX < 120)
            {
                loc_1DBDA(frameInfo, ref enemy, controller, ref data);
            }
            else if (enemy.enemyAgressiveness >= 2 && distanceX < 220)
            {
                InitLaserBlast_1DBF0(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                loc_1DB56(frameInfo, ref enemy, controller, ref data);
            }
        }


        /// <summary>
        /// screenX is cameraPosition.x plus the integer part of the 16.16 x position. The visible
        /// band is -24 to 344. For example, camera -100 with x 50 px gives -50, which is offscreen.
        /// </summary>
        public static bool IsOffscreen_10F3E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;

            int screenX = game.cameraPosition.x + (item.position.x >> 16);

            if (screenX < -24)
                return true;

            if (screenX > 152+192)
                return true;

            return false;
        }


        void UpdateMovement_1DC8C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Masking keeps the direction between 0 and 7. movementSpeed << 16 >> 4 equals
            // movementSpeed/16 px in 16.16, so a speed of 32 gives 0x20000, or 2 px per frame.
            int movingDirection = enemy.movingDinrection & 0x7;
            int movementSpeed = enemy.movementSpeed << 16; // to fixed point

            movementSpeed >>= 4;

            movingDirection *= 2;

            int value = 0;

            // Each axis gets the full speed or its negative. A diagonal hop therefore moves the
            // full speed on both axes.
            if (hoppDirections[movingDirection] > 0)
                value = movementSpeed;
            else if (hoppDirections[movingDirection] < 0)
                value = -movementSpeed;

            // loc_1DCE4

            item.velocity.y = value;

            value = 0;

            if (hoppDirections[movingDirection + 1] > 0)
                value = movementSpeed;
            else if (hoppDirections[movingDirection + 1] < 0)
                value = -movementSpeed;

            // loc_1DD06

            item.velocity.x = value;

            subItem.currentAnimationId = -1;

            // The mode is read before it is overwritten: mode 0 always leads to a big hop, and any
            // other mode lets ScrambleNumber choose.
            bool isBigHopNext = enemy.mode == 0;

            // Next sub mode is gonna be 6 or 7
            enemy.mode = 6;

            if (isBigHopNext)
            {
                // loc_1DD40

                InitBigHop_1DD40(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                // Next sub mode is gonna be 7
                enemy.mode = 7;

                // A ScrambleNumber result of 0x3000 or more gives the small hop, and lower values
                // give the big hop. Either Init call then resets the mode to 9 or 10.
                if (game.ScrambleNumber() >= 0x3000)
                {
                    // loc_1DD14

                    InitSmallHop_1DD14(frameInfo, ref enemy, controller, ref data);
                }
                else
                {
                    // loc_1DD40

                    InitBigHop_1DD40(frameInfo, ref enemy, controller, ref data);
                }
            }
        }


        void InitLaserBlast_1DBF0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // The laser fires only when the body is inside screen bounds and the random low byte
            // is below RandomTimerMode_7_FF. For example, a value of 0x40 lets bytes 0 to 63 pass.
            if (!EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item) || (game.ScrambleNumber() & 0xFF) >= enemy.RandomTimerMode_7_FF)
            {
                //loc_1DB56
                loc_1DB56(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // Mode 0 with timer 0 returns the enemy to idle, while objectMode 30 and animation 52
            // take over for the blast.
            enemy.mode = 0;
            enemy.modeTimer = 0;

            subItem.objectMode = 30;

            subItem.SetAnimation(52);
        }

        // Close range (under 86): the up spike covers a target right at the body, the round spike
        // one a little further out. The throw waits a random delay before the spikes come out.
        void loc_1DB8A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            // Sets mode 0xC (up spike) when x is under 40, and mode 0xD (round spike) when x is 40
            // to 85.
            enemy.mode = data.distance_d2_d3.x < 40 ? 0xC : 0xD;
            // The delay counted down by the spike mode is drawn from MinTimerMode_6_FC and
            // RandomTimerMode_6_FD.
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
        }

        // Middle range (86 to 119): the forward spike reaches about 80 px in front of the body.
        void loc_1DBDA(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            // Mode 0xB is the forward spike, and it uses the same random delay source as the close
            // range.
            enemy.mode = 0xB;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
        }

        // Too far for any attack: a random movement mode is picked from the AI table.
        void loc_1DB56(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            controller.SetRandomEnemyMode(ref frameInfo.EditableGameState, ref enemy);
        }

        // Hop timing: the hop frame is counted in modeSpecificTimer, from which the height follows
        // a parabola with 0x4000 (0.25 px) gravity: 2 px start speed gives a 16-frame hop, 3 px a
        // 24-frame one.
        void InitSmallHop_1DD14(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Mode 9 is the SmallHop_1DA08_9 table entry. Resetting the timer starts the height
            // parabola from t = 0.
            enemy.mode = 9;
            enemy.characterModel.itemModel.modeSpecificTimer = 0;
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i2_Walk);
        }

        void InitBigHop_1DD40(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Mode 10 is the BigHop_1DA58_A table entry, which has the higher start speed.
            enemy.mode = 10;
            enemy.characterModel.itemModel.modeSpecificTimer = 0;
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i4_Jump);
        }

        void SmallHop_1DA08_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // 2 << 16 is a start speed of 2 px per frame in 16.16.
            Hop_1DA14(frameInfo, ref enemy, controller, 2 << 16);
        }

        void BigHop_1DA58_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Hop_1DA14(frameInfo, ref enemy, controller, 3 << 16);
        }

        // The body moves with the hop velocity set by UpdateMovement_1DC8C until it is back on the
        // floor; the hop then goes on in the same direction (mode 1) until the mode timer runs out.
        void Hop_1DA14(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int hopSpeed)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;

            // The horizontal and vertical hop velocity is copied into velocity2 on every frame of
            // the hop.
            item.velocity2 = item.velocity;
            int t = ++item.modeSpecificTimer;
            // Height is 0x2000·t² − hopSpeed·t, and negative means above the floor. For example,
            // with 2 px at t = 8: 0x80000 − 0x100000 = −0x80000, which is the 8 px peak.
            item.velocity3.y = ((0x4000 * t * t) >> 1) - hopSpeed * t;
            if (item.velocity3.y < 0)
                return;

            item.velocity3.y = 0;
            item.velocity = IntVector2Model.zero;
            // After landing, mode 1 runs TakeRandomDirection_1D8FA_1 on the next frame. Unless the
            // enemy is lined up for an attack, that starts another hop in the stored direction.
            enemy.mode = 1;
            SubtractTimerAndCheckArea_1D888(frameInfo, ref enemy, controller);
        }



    }
}
