/*
 * Runs the standing sword ninja's AI on each update. UpdateMove handles hits first, then measures
 * the distance to the players, turns him to face the target and runs the action that enemy.mode
 * selects from a table of twelve. The movement modes each set a direction, walk or stand, and
 * count modeTimer down. When that timer drops below zero, CheckArea_1B83C chooses what comes next
 * from his invincibility, the target's range and vulnerability, and the horizontal distance band.
 * Close range leads to the sword roll or Evade_1B974's two shadows. Middle ranges lead to a jump
 * or the two-strike sword attack (modes 9, 10, then 11). Far range leads to the mode 8 walk.
 */
namespace Sor2NewEra.Gameplay
{

    public partial class NinjaStandingSwordController_1B698 : IEnemyMoveController
    {
        /// <summary>
        /// Holds one action per enemy.mode value, indexed 0 to 11. Other methods rely on this
        /// order: loc_1B8B6 sets mode 8, loc_1B8EA sets mode 9 and loc_1B90C sets mode 11. Entries
        /// 9 and 10 hold the same sword attack, so its ++mode runs a second strike before reaching
        /// the roll at 11.
        /// </summary>
        readonly EnemyController.EnemyActionMode[] enemyActions;

        /// <summary>
        /// Static and assigned by every construction, so it names the most recently built instance.
        /// </summary>
        public static NinjaStandingSwordController_1B698 Instance;

        public NinjaStandingSwordController_1B698()
        {
            this.enemyActions = new EnemyController.EnemyActionMode[]
            {
                this.StayIdle_1B71C_0,
                this.TakeRandomDirection_1B7BC_1,
                this.ChasePlayer_1B7AE_2,
                this.KeepSafeDistance_1B766_3,
                this.CircleAround_1B754_4,
                this.Retreat_1B782_5,
                this.Approach_1B798_6,
                this.SetEnemyMode5AndRepeat_1B6DA_7,
                this.UpdateMovementWithWalkAnimation_1B7DC_8,
                this.SwordAttack_1B7EA_9_A,
                this.SwordAttack_1B7EA_9_A,
                this.SwordRoll_1B81A_B
            };
            Instance = this;
        }

        /// <summary>
        /// Dispatches on enemy.mode. The same data struct is passed by ref into the action, so
        /// anything an action writes into it is seen by the steps it calls afterwards. For example,
        /// CircleAround_1B754_4 overwrites manhattanDistance_d0.
        /// </summary>
        void ExecuteEnemyAction_1B6B4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // A negative mode or one of 12 or more skips every action for the update: he gets no
            // movement and no modeTimer countdown, only the error log.
            if (enemy.mode >= 0 && enemy.mode < this.enemyActions.Length)
            {
                this.enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
                return;
            }
            UnityEngine.Debug.LogError($"Invalid Ninja (Sword) enemy mode {enemy.mode}");
        }

        /// <summary>
        /// Runs when the distance check in UpdateMove, which passes an extra true argument, fails.
        /// This method measures again into a fresh struct without that argument. If a target turns
        /// up, he faces it and tries to walk to a distance of 128 at speed 12; otherwise he stands
        /// idle.
        /// </summary>
        void OnAllPlayersInactive_1B6E8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;

            var data = new EnemyController.CheckDistanceData();
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref data))
            {
                controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
                // Set to 2 before the step below takes it to 1. While this path keeps finding a
                // target, the timer never drops below zero, so CheckArea_1B83C is not reached from
                // here.
                enemy.modeTimer = 2;
                // A false result and an Invalid direction both mean there is no usable move, so he
                // idles instead.
                if (!controller.CheckDirectionToReachDistance(ref game, ref enemy, ref data, 128, out Direction direction) || direction == Direction.Invalid)
                {
                    this.StayIdle_1B71C_0(frameInfo, ref enemy, controller, ref data);
                    return;
                }
                else
                {
                    enemy.movingDinrection = (byte)direction;
                    enemy.movementSpeed = 12;
                    this.UpdateMovementWithWalkAnimation_1B7DC_8(frameInfo, ref enemy, controller, ref data);
                    return;
                }
            }
            // Without a target the timer is not reset, so idling counts it down and
            // CheckArea_1B83C eventually decides again.
            this.StayIdle_1B71C_0(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 0. Clears velocity2, shows the standing animation, then counts modeTimer down like
        /// the other movement modes.
        /// </summary>
        void StayIdle_1B71C_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            item.subItemModel.SetAnimation(AnimationId.i0_Standing);
            item.velocity2 = IntVector2Model.zero;
            this.SubtractTimerAndCheckArea_1B738(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Mode 1, also reached by modes 2, 3 and 4 after they pick their own direction. It keeps
        /// the movingDinrection already stored and walks, unless an attack chance appears. An
        /// attack chance needs four things: the target is flagged vulnerable, he has no
        /// invincibility left, the target is at most 7 away vertically and it is under 100 away
        /// horizontally. In that case CheckArea_1B83C runs at once, without counting the timer
        /// down.
        /// </summary>
        void TakeRandomDirection_1B7BC_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            bool isTargetVulnerable = false;
            // Stays false unless the callback runs for homingTargetId.
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });
            // A vulnerable target at (90, 5) goes straight to the distance bands. One at (100, 5)
            // or (40, 8) just keeps him walking.
            if (isTargetVulnerable && item.invincibilityTimer == 0 && data.distance_d2_d3.y <= 7 && data.distance_d2_d3.x < 100)
            {
                this.CheckArea_1B83C(frameInfo, ref enemy, controller);
            }
            else
            {
                this.UpdateMovementWithWalkAnimation_1B7DC_8(frameInfo, ref enemy, controller, ref data);
            }
        }

        /// <summary>
        /// Mode 2 heads straight at the target before the shared attack-chance check.
        /// </summary>
        void ChasePlayer_1B7AE_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (byte)direction;
            this.TakeRandomDirection_1B7BC_1(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 3. Uses enemy.distance as the range to reach; if no direction is usable, he stands
        /// still for this update.
        /// </summary>
        void KeepSafeDistance_1B766_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out Direction direction) || direction == Direction.Invalid)
            {
                this.StayIdle_1B71C_0(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                enemy.movingDinrection = (byte)direction;
                this.TakeRandomDirection_1B7BC_1(frameInfo, ref enemy, controller, ref data);
            }
        }

        void CircleAround_1B754_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Puts the mode's configured distance in place of the measured one.
            // GetCirclingDirection receives it in that field, and the rest of this update sees the
            // overwritten value.
            data.manhattanDistance_d0 = enemy.distance;
            enemy.movingDinrection = (byte)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
            this.TakeRandomDirection_1B7BC_1(frameInfo, ref enemy, controller, ref data);
        }

        void Retreat_1B782_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // Mode 5. XOR with 4 moves the direction by half of the 0 to 7 range: 1 becomes 5 and
            // 6 becomes 2. Unlike modes 2 to 4, this mode walks without the attack-chance check.
            enemy.movingDinrection = (byte)((byte)direction ^ 4);
            this.UpdateMovementWithWalkAnimation_1B7DC_8(frameInfo, ref enemy, controller, ref data);
        }

        void Approach_1B798_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // Mode 6. Here enemy.distance is a turn offset, wrapped to 0 to 7: a target direction
            // of 6 plus a distance of 3 gives 9 & 7 = 1. loc_1B92E leaves distance at 4, and (d +
            // 4) & 7 equals d ^ 4 for every d from 0 to 7, so this then matches Retreat_1B782_5.
            enemy.movingDinrection = (byte)((byte)(direction + enemy.distance) & 7);
            this.UpdateMovementWithWalkAnimation_1B7DC_8(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 7. SetEnemyMode_5 chooses a new mode, the distances are re-measured into the same
        /// struct, and that mode's action runs in this same update. No update is spent in mode 7
        /// itself.
        /// </summary>
        void SetEnemyMode5AndRepeat_1B6DA_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            controller.SetEnemyMode_5(ref game, ref enemy);
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data);
            this.ExecuteEnemyAction_1B6B4(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 8, and the walking step that the other walking modes share. Every walked update
        /// therefore also gets the timer countdown below.
        /// </summary>
        void UpdateMovementWithWalkAnimation_1B7DC_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, (int)AnimationId.i4_Walking);
            this.SubtractTimerAndCheckArea_1B738(frameInfo, ref enemy, controller);
        }

        void SubtractTimerAndCheckArea_1B738(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            // While invincibilityTimer is nonzero, the landing-on-head animation replaces whatever
            // the mode just set.
            if (item.invincibilityTimer != 0)
            {
                item.subItemModel.SetAnimation(AnimationId.i4A_LandingOnHead);
            }

            // Pre-decrement: a timer of 0 becomes -1 and triggers the decision in this same
            // update. A timer of 5 first gives five more updates of the current mode.
            if (--enemy.modeTimer < 0)
            {
                this.CheckArea_1B83C(frameInfo, ref enemy, controller);
            }
        }

        // Enemy AI
        void CheckArea_1B83C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // The order of checks matters: invincibility first, then whether a target exists, then
            // the 192 range, then vulnerability and height, and only then the horizontal bands.
            if (item.invincibilityTimer != 0)
            {
                this.loc_1B856(ref game, ref enemy, controller);
                return;
            }
            // Resets to standing before deciding, so branches that set no animation of their own
            // leave him standing.
            subItem.SetAnimation(AnimationId.i0_Standing);
            EnemyController.CheckDistanceData checkDistanceData = new EnemyController.CheckDistanceData();
            // Measured with the true argument, as in UpdateMove. If there is no target, he goes to
            // mode 1.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, true))
            {
                this.loc_1B856(ref game, ref enemy, controller);
                return;
            }
            // A Manhattan distance above 0xc0 (192) hands off to mode 6 without checking
            // vulnerability.
            if (checkDistanceData.manhattanDistance_d0 > 0xc0)
            {
                controller.SetEnemyMode_6(ref game, ref enemy);
                return;
            }
            bool isTargetVulnerable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });
            // If the target can't be hit or is more than 7 away vertically, he gets a random mode.
            // If SetRandomEnemyMode returns false, he falls back to mode 3.
            if (!isTargetVulnerable || checkDistanceData.distance_d2_d3.y > 7)
            {
                if (!controller.SetRandomEnemyMode(ref game, ref enemy))
                {
                    controller.SetEnemyMode_3(ref game, ref enemy);
                }
                return;
            }
            // Horizontal bands: under 46 goes to loc_1B90C, 46 to 67 to loc_1B92E, 68 to 99 to
            // loc_1B8EA, and 100 or more to loc_1B8B6. For example, x = 70 starts the mode 9 sword
            // attack.
            if (checkDistanceData.distance_d2_d3.x < (2 << 4) + 14)
            {
                this.loc_1B90C(frameInfo, ref enemy, controller, ref checkDistanceData);
            }
            else if (checkDistanceData.distance_d2_d3.x < (4 << 4) + 4)
            {
                this.loc_1B92E(frameInfo, ref enemy, controller, ref checkDistanceData);
            }
            else if (checkDistanceData.distance_d2_d3.x < (6 << 4) + 4)
            {
                this.loc_1B8EA(frameInfo, ref enemy, controller, ref checkDistanceData);
            }
            else
            {
                this.loc_1B8B6(frameInfo, ref enemy, controller, ref checkDistanceData);
            }
        }

        /// <summary>
        /// Switches to mode 1 through SetEnemyMode_1. It then restores the landing-on-head
        /// animation while invincibilityTimer is still running, the same rule
        /// SubtractTimerAndCheckArea_1B738 applies.
        /// </summary>
        void loc_1B856(ref GameModel game, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            controller.SetEnemyMode_1(ref game, ref enemy);
            if (item.invincibilityTimer != 0)
            {
                item.subItemModel.SetAnimation(AnimationId.i4A_LandingOnHead);
            }
        }

        /// <summary>
        /// Closest band. A nonzero velocity3.y on the target counts as airborne and leads to
        /// Evade_1B974. Otherwise mode 11 is armed for the sword roll, with a timer from
        /// GetRandomValue_1.
        /// </summary>
        void loc_1B90C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            int opponentIsInTheAir = 0;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) => { opponentIsInTheAir = (item.velocity3.y != 0) ? 1 : 0; });
            if (opponentIsInTheAir > 0)
            {
                this.Evade_1B974(frameInfo, ref enemy, controller, ref data);
                return;
            }
            else
            {
                enemy.mode = 11;
                enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
            }
        }

        void loc_1B92E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // Compares the low byte of ScrambleNumber (0 to 255) with RandomTimerMode_7_FF. With a
            // value of 64, draws from 64 to 255 give mode 4 and draws from 0 to 63 give the jump
            // below, a 64 in 256 chance.
            if ((game.ScrambleNumber() & 0xff) >= enemy.RandomTimerMode_7_FF)
            {
                controller.SetEnemyMode_4(ref game, ref enemy);
            }
            else
            {
                // The jump: a vertical velocity of -0x60000 with no horizontal part,
                // lastAttackedCharacterId cleared to -1, mode 0 with a timer of 40, and distance 4
                // for the modes that read it later.
                item.velocity.y = -0x60000;
                item.velocity.x = 0;
                enemy.characterModel.lastAttackedCharacterId = -1;
                enemy.modeTimer = 40;
                enemy.distance = 4;
                enemy.mode = 0;
                subItem.SetAnimation(AnimationId.i1C_Typhoon);
                subItem.objectMode = 0x3a;
            }
        }

        /// <summary>
        /// Target airborne within 46. If the target's next animation id is below 0x30, he does not
        /// split: he gets mode 0, timer 0 (so the next idle update decides again), objectMode 0x42
        /// and the beam animation. Otherwise two shadows are spawned into free enemy slots and
        /// chained through lastAttackedCharacterId. He then goes to mode 1 with 0x28 (40)
        /// invincibility, and a voice clip is queued.
        /// </summary>
        void Evade_1B974(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            bool isTargetAttacking = false;
            game.ActOnSubItem(enemy.homingTargetId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                isTargetAttacking = subItem.nextAnimationId >= 0x30;
            });
            if (!isTargetAttacking)
            {
                enemy.mode = 0;
                enemy.modeTimer = 0;
                subItem.objectMode = 0x42;
                subItem.SetAnimation(AnimationId.i46_Beam);
                return;
            }
            // GetFreeEnemySlot answers -1 when no slot is free; he then takes the mode 8 walk of
            // loc_1B8B6 instead.
            int freeEnemyId = frameInfo.Controller.GetFreeEnemySlot(ref game);
            if (freeEnemyId == -1)
            {
                this.loc_1B8B6(frameInfo, ref enemy, controller, ref data);
                return;
            }
            item.invincibilityTimer = 0x28;
            this.NinjaShadow_1B9D8(frameInfo, ref enemy, controller, freeEnemyId);
            // Copied into a plain local because a lambda can't capture a ref local such as
            // subItem.
            int objectIndex = subItem.objectIndex;
            // The first shadow points at this ninja; the second points at the first shadow's slot
            // id.
            game.ActOnCharacter(freeEnemyId, (ref GameModel game, ref CharacterModel character) => { character.lastAttackedCharacterId = objectIndex; });
            int anotherFreeEnemyId = frameInfo.Controller.GetFreeEnemySlot(ref game);
            // If only one slot was free, the first shadow and the 40-update invincibility stay in
            // place while he takes the mode 8 walk.
            if (anotherFreeEnemyId == -1)
            {
                this.loc_1B8B6(frameInfo, ref enemy, controller, ref data);
                return;
            }
            this.NinjaShadow_1B9D8(frameInfo, ref enemy, controller, anotherFreeEnemyId);
            game.ActOnCharacter(anotherFreeEnemyId, (ref GameModel game, ref CharacterModel character) => { character.lastAttackedCharacterId = freeEnemyId; });
            controller.SetEnemyMode_1(ref game, ref enemy);
            subItem.SetAnimation(AnimationId.i4A_LandingOnHead);
            // Queues voice clip "49" from the original content pack on this ninja's object index.
            frameInfo.Schedule(() =>
            {
                return new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, 49.ToString(), AudioEffect.Channel.voice);
            }, 0);
        }

        void loc_1B5E0(ref EnemyModel enemy)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            enemy.mode = 0;
            if (subItem.IsFacingRight)
            {
                item.velocity.x *= -1;
                enemy.characterModel.lastAttackedCharacterId *= -1;
            }
            subItem.SetAnimation(AnimationId.i1C_Typhoon);
            subItem.objectMode = 0x3a;
        }

        /// <summary>
        /// Far band, and also the fallback when Evade_1B974 runs out of slots. Mode 8 walks at
        /// speed 16 with a timer drawn by GetRandomValue_2 from 15 and 20. The direction starts at
        /// 2 if the target is above, else 0. Within 1 vertically it comes from bit 1 of globalTimer
        /// instead. Doubling then gives 4 or 0: globalTimer 6 gives 6 &amp; 2 = 2, so direction 4.
        /// </summary>
        void loc_1B8B6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            enemy.mode = 8;
            enemy.movementSpeed = 16;
            int dir = (data.isTargetAbove_d1_1 ? 2 : 0);
            if (data.distance_d2_d3.y <= 1)
            {
                dir = game.globalTimer & 2;
            }
            dir += dir;
            enemy.movingDinrection = (byte)dir;
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref game, 15, 20);
        }

        /// <summary>
        /// Per-update entry point. Hit and grab handling comes first and ends the update when it
        /// returns true. Otherwise the distances are measured, he turns to face the target and the
        /// current mode's action runs. Without a target, the inactive path takes over.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            // The unarmed controller already made him vulnerable and grounded this frame.
            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
            {
                OnAllPlayersInactive_1B6E8(frameInfo, ref enemy, controller);
                return;
            }
            // Facing is updated before the action, so every mode, including a strike or jump
            // started this update, uses the current side.
            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
            ExecuteEnemyAction_1B6B4(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Modes 9 and 10: after the wind-up timer he slashes with the sword (mode 60) and moves on to the next mode,
        /// so mode 10 strikes a second time and mode 11 follows.
        /// </summary>
        private void SwordAttack_1B7EA_9_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            // Wind-up countdown: with modeTimer 3 the call returns on three updates (2, 1, 0) and
            // strikes on the fourth.
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            ++enemy.mode;
            // The next wait comes from the same GetRandomValue_1 call that loc_1B8EA and loc_1B90C
            // use. The gaps before the second strike and before the roll are therefore drawn the
            // same way as the first wind-up.
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
            subItem.objectMode = 60;
            subItem.SetAnimation(AnimationId.i5A_UseSword);
            // Copied to a local because the scheduled lambda can't capture the ref local subItem.
            int objectIndex = subItem.objectIndex;
            // Plays sound "SE50" on the sfxBgm channel, once per strike.
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
        }

        /// <summary>
        /// Mode 11: after the timer he rolls at the target with the blade out (mode 62).
        /// </summary>
        private void SwordRoll_1B81A_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            enemy.mode = 0;
            // After the roll he idles in mode 0. With timer 30, the idle countdown reaches -1 on
            // the 31st update and CheckArea_1B83C decides again.
            enemy.modeTimer = 30;
            subItem.objectMode = 62;
            subItem.SetAnimation(AnimationId.i1C_Typhoon);
        }

        /// <summary>
        /// Target 68 to 100 away: he readies the sword attack of mode 9.
        /// </summary>
        private void loc_1B8EA(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            enemy.mode = 9;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref frameInfo.EditableGameState, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
        }

        /// <summary>
        /// Copies this ninja into a free enemy slot as one of the evade shadows (mode 54), keeping its
        /// spawn position in otherwise unused counters.
        /// </summary>
        private void NinjaShadow_1B9D8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int shadowEnemyIndex)
        {
            // The kunai ninja's shared routine does the work; this class only chooses the
            // landing-on-head animation for the shadow.
            NinjaStandingKunaiController_1B2C4.NinjaShadow_1B648(frameInfo, ref enemy, controller, shadowEnemyIndex, AnimationId.i4A_LandingOnHead);
        }
    }
}
