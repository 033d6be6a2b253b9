
/*
 * Drives Zamza's standing state each frame. After the hit and grab checks and a lookup of the
 * nearest active player, enemy.mode picks one handler from a nine-entry table. The handlers
 * wander, chase or approach with inertia and count enemy.modeTimer down. When the timer runs out,
 * the next act is chosen by distance: a grab or uppercut within 30, a slide or roll on a level
 * target beyond 88, or a new mode. When no player is active or he leaves the screen, a random jump
 * aimed from the camera position is prepared. Most exits reset mode and timer to 0 and hand off by
 * setting subItem.objectMode and an animation.
 */
namespace Sor2NewEra.Gameplay
{
    public partial class ZamzaStandingController_1783C : IEnemyMoveController
    {
        /// <summary>
        /// Handlers indexed by enemy.mode, so entry i runs for mode i. Modes 1, 3, 4, 5 and 7 share
        /// the wander handler, mode 2 chases, mode 6 approaches at an offset, and mode 8 closes in
        /// for a slide. A new mode needs an entry at the matching index.
        /// </summary>
        private readonly EnemyController.EnemyActionMode[] enemyActions;

        /// <summary>
        /// Set by the constructor, so it holds whichever instance was constructed last.
        /// </summary>
        public static ZamzaStandingController_1783C Instance;

        public ZamzaStandingController_1783C()
        {
            enemyActions = new EnemyController.EnemyActionMode[]
            {
                StayIdle_17890_0,
                TakeRandomDirection_17912_1,
                ChasePlayer_178CC_2,
                TakeRandomDirection_17912_1,
                TakeRandomDirection_17912_1,
                TakeRandomDirection_17912_1,
                Approach_178B6_6,
                TakeRandomDirection_17912_1,
                sub_178E6,
            };
            
            Instance = this;
        }

        /// <summary>
        /// Per-frame entry. The vulnerable flag is raised and velocity3.y (his height) is zeroed
        /// before anything else, so each frame in this state starts grounded and hittable. The grab
        /// code later clears the flag again when it takes hold.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            item.velocity3.y = 0;
            // A hit or grab handled by the controller ends this frame's decision before any mode
            // runs.
            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            // Filled by CheckDistanceToPlayers and passed by reference to every handler, which
            // read the target side, the axis distances and the Manhattan distance from it.
            EnemyController.CheckDistanceData data = default;
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
            {
                // With no active player to aim at, he jumps to a random spot instead of running a
                // mode.
                OnAllPlayersInactive_179A4(frameInfo, ref enemy, controller);
                return;
            }

            // Orientation follows the target side before the mode handler runs, so every handler
            // sees him already turned.
            controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
            ExecuteEnemyAction_17858(frameInfo, ref enemy, controller, ref data);
        }

        private void ExecuteEnemyAction_17858(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            // A mode outside 0 to 8 only logs an error; he does nothing that frame and keeps the
            // same mode.
            if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
            {
                enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                UnityEngine.Debug.LogError($"Invalid Zamza enemy mode {enemy.mode}");
            }
        }

        /// <summary>
        /// Prepares the jump velocities, then hands off through object mode 30 with animation 30.
        /// </summary>
        private void OnAllPlayersInactive_179A4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            PrepareRandomJump_17F6A(frameInfo, ref enemy, controller);
            subItem.SetAnimation(30);
            subItem.objectMode = 30;
        }

        /// <summary>
        /// Aims a jump at a random point. X runs across ScreenWidth from a camera-based left edge,
        /// and Y is 160 plus a random 0 to 64 past cameraPosition.y. All values are in 16.16 fixed
        /// point.
        /// </summary>
        private void PrepareRandomJump_17F6A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            // Left edge of the random X range, moved into 16.16 fixed point by the shift.
            int targetX = (-game.cameraPosition.x - GameModel.HalfScreenExtraWidth) << 16;
            targetX += EnemyController.GetRandomValue_2(ref game, 0, GameModel.ScreenWidth) << 16;
            int targetY = (game.cameraPosition.y << 16) + (160 << 16);
            targetY += EnemyController.GetRandomValue_2(ref game, 0, 64) << 16;
            // Turns the target point into an offset from his current position.
            targetX -= item.position.x;
            targetY -= item.position.y;
            // Dividing by 1280 and then shifting left by 5 scales the offset by 32/1280, that is
            // 1/40. An 80-pixel offset, 80<<16 = 5242880, becomes 4096 and then 131072, or 2
            // pixels per frame. Dividing first drops low bits that the shift cannot restore.
            targetX /= 1280;
            targetY /= 1280;
            targetX <<= 5;
            targetY <<= 5;
            item.velocity.x = targetX;
            // The vertical step is kept in lastAttackedCharacterId. The start-jump controller
            // copies it into velocity2.y each frame, beside velocity.x for velocity2.x.
            character.lastAttackedCharacterId = targetY;
            // Upward launch of 5 pixels per frame in 16.16. The jump controller adds 16384 (0.25)
            // each frame, so a jump from height 0 lands on its 41st frame, the same count as the
            // 1/40 scale above plus one.
            item.velocity.y = -(5 << 16);
        }

        /// <summary>
        /// Mode 0: stands still with no walking velocity until the timer runs out, then decides as
        /// the wander modes do.
        /// </summary>
        private void StayIdle_17890_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            item.subItemModel.SetAnimation(AnimationId.i0_Standing);
            item.velocity2 = IntVector2Model.zero;
            SubtractTimerAndDoRandomJumps_178AC(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Shared by modes 1, 3, 4, 5 and 7, and reached from the idle timer when it expires. It
        /// keeps the current moving direction and only chooses between a close attack and walking
        /// on.
        /// </summary>
        private void TakeRandomDirection_17912_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // Leaving the screen bounds triggers the random jump, which aims at a point derived
            // from the camera position.
            if (!EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item))
            {
                OnAllPlayersInactive_179A4(frameInfo, ref enemy, controller);
                return;
            }

            // The distance data is refreshed here. With no active player, he falls back to mode 0
            // through the controller.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
            {
                controller.SetEnemyMode_0(ref game, ref enemy);
                return;
            }

            subItem.IsFacingRight = data.isTargetToTheRight_d1_0;
            // At a Manhattan distance under 30 he tries a close attack; at 30 or more he keeps
            // walking.
            if (data.manhattanDistance_d0 < 30)
            {
                loc_17AC8(frameInfo, ref enemy, controller, ref data);
                return;
            }

            loc_1793E(frameInfo, ref enemy, controller, ref data);
        }

        private void ChasePlayer_178CC_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            // The direction is recomputed every frame from the current data, so the chase follows
            // a moving target.
            Direction randomDirection = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            enemy.movingDinrection = (int) randomDirection;
            loc_178DA(frameInfo, ref enemy, controller, ref data);
        }

        private void Approach_178B6_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            Direction directionTowards = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            // enemy.distance is added to the direction toward the target, and & 7 wraps the sum
            // into eight values. For example, direction 6 with distance 3 gives 9 & 7 = 1.
            enemy.movingDinrection = ((int) directionTowards + enemy.distance) & 7;
            loc_178DA(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 8: heads for the target until he is within 7 vertically and 88 horizontally. He
        /// then starts the move with object mode 24 and animation 50, with mode and timer reset to
        /// 0.
        /// </summary>
        private void sub_178E6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            // Either distance past its bound keeps him closing in.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 88)
            {
                loc_17978(frameInfo, ref enemy, controller, ref data);
                return;
            }
            
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.objectMode = 24;
            subItem.SetAnimation(50);
        }

        private void SubtractTimerAndDoRandomJumps_178AC(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            // Pre-decrement: a timer of t allows t more frames, and the decision comes on the call
            // after them. A timer of 0 decides on the first call.
            if (--enemy.modeTimer < 0)
            {
                TakeRandomDirection_17912_1(frameInfo, ref enemy, controller, ref data);
            }
        }

        private void loc_178DA(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            // Walks the chosen direction and re-decides once the mode timer runs out.
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
            SubtractTimerAndDoRandomJumps_178AC(frameInfo, ref enemy, controller, ref data);
        }

        private void loc_17978(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            // Still outside the attack box, so he keeps heading straight for the target.
            enemy.movingDinrection = (int) controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
            loc_178DA(frameInfo, ref enemy, controller, ref data);
        }

        private void loc_1793E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            // Walking goes on with inertia 4 every frame. Only when the timer drops below 0 does
            // he choose what comes next.
            controller.UpdateEnemyMoveInertia(ref game, ref enemy, 4);
            if (--enemy.modeTimer >= 0)
            {
                return;
            }

            bool isTargetVulnerable = false;
            // The flag is read inside a lambda, since ref locals cannot be used there. If the
            // lambda does not run, the flag stays false and no slide or roll is chosen.
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) => isTargetVulnerable = item.status1.HasFlag(ObjectStatus1.b7_Vulnerable));
            // A vulnerable target level with him and beyond 88 gets the slide or the roll; anything
            // else picks a new wander mode, or the approach of mode 8 when none is picked.
            if (isTargetVulnerable && data.distance_d2_d3.y <= 7 && data.distance_d2_d3.x > 88)
            {
                SlideOrRollAttack_17A08(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // When the controller sets a random mode, that choice stands for the next frames.
            if (controller.SetRandomEnemyMode(ref game, ref enemy))
            {
                return;
            }

            // Fallback to mode 8 at movement speed 16, with a timer drawn from GetRandomValue_2
            // over 15 and 20.
            enemy.mode = 8;
            enemy.movementSpeed = 16;
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref game, 15, 20);
        }

        /// <summary>
        /// Close-range choice once he is within Manhattan distance 30.
        /// </summary>
        private void loc_17AC8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            bool isTargetGrabbable = false;
            game.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
            {
                // Grabbable means vulnerable, neither grabbing nor being grabbed, at zero height,
                // and, when improvements are on, not invincible.
                isTargetGrabbable = item.status1.HasFlag(ObjectStatus1.b7_Vulnerable)
                    && !item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)
                    && !item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)
                    && item.velocity3.y == 0
                    && !(GameSessionConfiguration.data.hasImprovements && item.invincibilityTimer > 0);
            });
            // Close in: a target that can be taken may be grabbed; otherwise he uppercuts.
            if (isTargetGrabbable)
            {
                loc_17B28(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // The uppercut starts through object mode 48 with animation 0x36 (54), with mode and
            // timer back at 0.
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.SetAnimation(0x36);
            subItem.objectMode = 48;
        }

        /// <summary>
        /// Grab attempt. It goes ahead only when the low byte of ScrambleNumber is below
        /// MinTimerMode_7_FE. A value of 64 grabs for 64 of the 256 byte values, a quarter.
        /// </summary>
        private void loc_17B28(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            if ((game.ScrambleNumber() & 255) >= enemy.MinTimerMode_7_FE)
            {
                // A skipped grab idles briefly: the idle call below turns timer 2 into 1, so the
                // next decision comes two frames later.
                enemy.modeTimer = 2;
                enemy.mode = 0;
                StayIdle_17890_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            // Facing and index are copied to plain locals before the lambda, since ref locals
            // cannot be captured. The target is then made to face the same way he does.
            bool isFacingRight = subItem.IsFacingRight;
            int objectIndex = subItem.objectIndex;
            // His side of the grab: grabbing, no longer vulnerable, linked to the target through
            // attackedCharacterId, and with no attacker of his own.
            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, true);
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            character.attackedCharacterId = enemy.homingTargetId;
            character.attackerCharacterId = -1;
            // The throw controller in this document pre-decrements modeTimer and throws when it
            // reaches 0, which from 6 is the sixth frame.
            enemy.modeTimer = 6;
            enemy.mode = 0;
            game.ActOnCharacter(enemy.homingTargetId, (ref GameModel game, ref CharacterModel character) =>
            {
                ref ItemModel item = ref character.itemModel;
                ref SubItemModel subItem = ref item.subItemModel;
                // The target is marked as grabbed from behind, facing his way, with his object
                // index as its attacker.
                item.status1.SetFlag(ObjectStatus1.b0_WasHitFromRight, isFacingRight);
                item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, true);
                item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                character.attackedCharacterId = -1;
                character.attackerCharacterId = objectIndex;
                subItem.SetAnimation(AnimationId.iE_BeingBackGrabbed);
                subItem.objectMode = 14;
                subItem.IsFacingRight = isFacingRight;
            });
            // The controller's grab handling runs only after both sides are marked.
            controller.CheckGrab(frameInfo, ref character);
        }

        /// <summary>
        /// Attack for a vulnerable target level with him and more than 88 away.
        /// </summary>
        private void SlideOrRollAttack_17A08(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            bool isTargetAttacking = false;
            // A target whose next animation is DashAttack2 or later counts as attacking. He
            // answers with object mode 46 and animation 58 instead of charging in.
            game.ActOnSubItem(enemy.homingTargetId, (ref GameModel game, ref SubItemModel subItem) => isTargetAttacking = subItem.nextAnimationId >= (int)AnimationId.i30_DashAttack2);
            if (isTargetAttacking)
            {
                subItem.objectMode = 46;
                subItem.SetAnimation(58);
                return;
            }

            // ScrambleNumber values below 32768 roll; the rest slide.
            if (game.ScrambleNumber() < 32768)
            {
                SetRollingAttack_17A74(frameInfo, ref enemy, controller, ref data);
                return;
            }

            enemy.mode = 0;
            enemy.modeTimer = 0;
            // MinTimerMode_6_FC << 16 >> 4 equals the value shifted left by 12, that is value/16
            // pixels in 16.16; 32 gives 131072, or 2 pixels per frame. velocity.y gets 48 << 8 =
            // 12288, or 0.1875.
            item.velocity.x = enemy.MinTimerMode_6_FC << 16 >> 4;
            item.velocity.y = 48 << 8;
            subItem.SetAnimation(AnimationId.i38);
            subItem.objectMode = 40;
            int objectIndex = subItem.objectIndex;
            // objectIndex is copied to a local so the scheduled lambda captures a plain int rather
            // than the ref local.
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE20", AudioEffect.Channel.sfx, false), 0);
        }

        /// <summary>
        /// Roll setup: velocity.x is zeroed, and velocity.y is a random part bounded by 8192 plus
        /// RandomTimerMode_6_FD shifted left by 8.
        /// </summary>
        private void SetRollingAttack_17A74(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller,
            ref EnemyController.CheckDistanceData data)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            enemy.mode = 0;
            item.velocity.x = 0;
            int velocityY = game.GetRandomValue_2(8192);
            velocityY += enemy.RandomTimerMode_6_FD << 8;
            item.velocity.y = velocityY;
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref game, 30, 30);
            // The roll speed sits in velocity.y, and its sign follows facing: negative when he
            // faces left.
            if (!subItem.IsFacingRight)
            {
                item.velocity.y = -item.velocity.y;
            }

            // Object mode 42 with animation 34 carries the roll.
            subItem.SetAnimation(34);
            subItem.objectMode = 42;
        }
    }
}
