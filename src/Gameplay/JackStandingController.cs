/*
 * Chooses what Jack does on each frame while he stands or walks. UpdateMove lets hits and grabs
 * take over first, then makes him vulnerable, measures distance to the players and turns him
 * toward the target; enemy.mode then indexes enemyActions. The walking actions count modeTimer
 * down, and once it drops below zero CheckPickUpWeapon and CheckArea choose a new mode from the
 * distance, the line offset and whether Jack holds a weapon. The attack actions set an object mode
 * and an animation and leave mode and timer ready for when he returns. If no player passes the
 * first distance check, OnAllPlayersInactive walks him toward distance 0x70 or plays animation
 * 0x38 with voice "19".
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class JackStandingController : IEnemyMoveController
    {
        /// <summary>
        /// Each index equals an enemy.mode value, so the order must match the numbers set
        /// elsewhere: 0xA HardPunch_A, 0xB Jab, 0xC ThrowKnife, 0xD walking, 0xE PullKnife. Indices
        /// 8 and 9 share Punch_8_9, so the mode++ inside it steps 8 to 9 to 10.
        /// </summary>
        private readonly EnemyController.EnemyActionMode[] enemyActions;
        
        public JackStandingController()
        {
            this.enemyActions = new EnemyController.EnemyActionMode[]
            {
                new EnemyController.EnemyActionMode(this.StayIdle_0),
                new EnemyController.EnemyActionMode(this.TakeRandomDirection_1),
                new EnemyController.EnemyActionMode(this.ChasePlayer_2),
                new EnemyController.EnemyActionMode(this.KeepSafeDistance_3),
                new EnemyController.EnemyActionMode(this.CircleAround_4),
                new EnemyController.EnemyActionMode(this.Retreat_5),
                new EnemyController.EnemyActionMode(this.Approach_6),
                new EnemyController.EnemyActionMode(this.SetEnemyMode5AndRepeat_7),
                new EnemyController.EnemyActionMode(this.Punch_8_9),
                new EnemyController.EnemyActionMode(this.Punch_8_9),
                new EnemyController.EnemyActionMode(this.HardPunch_A),
                new EnemyController.EnemyActionMode(this.Jab),
                new EnemyController.EnemyActionMode(this.ThrowKnife),
                new EnemyController.EnemyActionMode(this.UpdateMovementWithWalkAnimation),
                new EnemyController.EnemyActionMode(this.PullKnife),
            };
        }
        
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref CharacterModel characterModel = ref enemy.characterModel;
            // A true result means a hit or grab has taken over Jack for this frame, so no decision
            // is made.
            if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel))
            {
                return;
            }
            ref ItemModel itemModel = ref characterModel.itemModel;
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
            itemModel.velocity3.y = 0;
            EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
            // A false result goes to OnAllPlayersInactive, which repeats the check with false as
            // the last argument.
            if (!controller.CheckDistanceToPlayers(ref gameModel, ref enemy, ref data, true))
            {
                this.OnAllPlayersInactive(frameInfo, ref enemy, controller);
                return;
            }
            controller.UpdateOrientation(ref gameModel, ref enemy, data.isTargetToTheRight_d1_0);
            this.ExecuteEnemyAction(frameInfo, ref enemy, controller, ref data);
        }
        
        private void ExecuteEnemyAction(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // A mode outside 0 to 14 only logs an error, and Jack does nothing that frame.
            if (enemy.mode >= 0 && enemy.mode < this.enemyActions.Length)
            {
                this.enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
                return;
            }
            Debug.LogError("Invalid Jack enemy mode " + enemy.mode.ToString());
        }

        private void OnAllPlayersInactive(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
            // This check passes false, unlike UpdateMove. If it finds a target whose object mode
            // is neither _08_Kazuya nor _0A_Axel, Jack turns and walks toward distance 0x70 at
            // speed 0xC with a timer of 2.
            if (controller.CheckDistanceToPlayers(ref gameModel, ref enemy, ref data, false))
            {
                bool shouldLaugh = false;
                gameModel.ActOnSubItem(enemy.homingTargetId, delegate (ref GameModel game, ref SubItemModel subItem)
                {
                    shouldLaugh = (subItem.objectMode == SubItemModel.ObjectMode._08_Kazuya || subItem.objectMode == SubItemModel.ObjectMode._0A_Axel);
                });
                if (!shouldLaugh)
                {
                    controller.UpdateOrientation(ref gameModel, ref enemy, data.isTargetToTheRight_d1_0);
                    enemy.modeTimer = 2;
                    Direction dir;
                    // A false result or Direction.Invalid means there is no direction to walk, so
                    // he idles this frame instead.
                    if (!controller.CheckDirectionToReachDistance(ref gameModel, ref enemy, ref data, 0x70, out dir) || dir == Direction.Invalid)
                    {
                        this.StayIdle_0(frameInfo, ref enemy, controller, ref data);
                        return;
                    }
                    enemy.movingDinrection = (int)dir;
                    enemy.movementSpeed = 0xC;
                    this.UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller, ref data);
                    return;
                }
            }
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // Masking off bit 0 matches both 0x38 and 0x39. Once that animation is running, the
            // voice is replayed only at progress 0x83; otherwise the animation starts with mode 0
            // and timer 0x14, and the voice plays on this same frame.
            if ((subItemModel.nextAnimationId & ~1) == 0x38)
            {
                if (subItemModel.currentAnimationFrameProgress != 0x83)
                {
                    return;
                }
            }
            else
            {
                subItemModel.SetAnimation(0x38);
                enemy.mode = 0;
                enemy.modeTimer = 0x14;
            }
            int enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "19", AudioEffect.Channel.voice, false), 0);
        }

        private void UpdateMovementWithWalkAnimation(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            // Every walking action ends here: inertia update with 4, then the shared timer check.
            controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
            this.SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        private void SubtractTimerAndCheckArea(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Pre-decrement: a timer of 2 decides on the third call (2 to 1, 1 to 0, 0 to -1), and
            // a timer of 0 decides on the first.
            if (--enemy.modeTimer < 0)
            {
                this.CheckPickUpWeapon(frameInfo, ref enemy, controller);
            }
        }

        private void CheckPickUpWeapon(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref CharacterModel characterModel = ref enemy.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            ObjectStatus4 status4 = itemModel.status4;
            // An armed Jack never looks for a ground weapon and goes straight to CheckArea.
            if (status4.HasFlag(ObjectStatus4.b0_HasWeapon))
            {
                this.CheckArea(frameInfo, ref enemy, controller);
                return;
            }
            int itemId = controller.GetGroundWeaponToPickUp_F736(ref gameModel, ref characterModel);
            if (itemId < 0)
            {
                this.CheckArea(frameInfo, ref enemy, controller);
                return;
            }
            int itemCodeId = -1;
            gameModel.ActOnSubItem(itemId, delegate (ref GameModel game, ref SubItemModel subItem)
            {
                itemCodeId = subItem.CodeId;
            });
            // Only Weapons_30 items are picked up; any other ground item falls back to CheckArea.
            if (itemCodeId != SubItemModel.EntityType.Weapons_30)
            {
                this.CheckArea(frameInfo, ref enemy, controller);
                return;
            }
            controller.PickUpWeapon_F7AC(frameInfo, ref characterModel, itemId);
            enemy.mode = 0;
            enemy.modeTimer = 0;
            // Clearing enemySpecific_C0 returns it to the not-yet-spawned state that
            // JackPullKnifeController tests.
            enemy.enemySpecific_C0 = 0;
            subItemModel.objectMode = SubItemModel.ObjectMode._22_PickUpWeapon;
            subItemModel.SetAnimation(10);
        }

        private void CheckArea(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
            // With no player found, SetEnemyMode_0 resets him and none of the distance rules below
            // run.
            if (!controller.CheckDistanceToPlayers(ref gameModel, ref enemy, ref data, true))
            {
                controller.SetEnemyMode_0(ref gameModel, ref enemy);
                return;
            }
            // The checks run in a fixed order: far, very close, off the line, armed, then the
            // unarmed reach. Example: unarmed, distance 100, y 3, x 60; that is under 0xB8, at
            // least 0x18 and on the line, and 60 > 0x32, so Loc_14966 walks him in.
            if (data.manhattanDistance_d0 > 0xB8) // b8: 184 = 0xb8 = 128 + 16 + 16 + 24
            {
                controller.SetEnemyMode_6(ref gameModel, ref enemy);
                return;
            }
            if (data.manhattanDistance_d0 < 0x18) // 24
            {
                // Timer 0 makes HardPunch_A fire on its first call, since 0 is decremented to -1.
                enemy.mode = 0xA;
                enemy.modeTimer = 0;
                return;
            }
            if (data.distance_d2_d3.y > 7)
            {
                Loc_1493A(frameInfo, ref enemy, controller, ref data);
                return;
            }
            if (itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
            {
                // Armed at x 0x50 gives a jab wait (Loc_149C8); at x 0x90 Loc_149EC tries a throw.
                if (data.distance_d2_d3.x < 0x78)
                {
                    Loc_149C8(frameInfo, ref enemy, controller, ref data);
                    return;
                }
                Loc_149EC(frameInfo, ref enemy, controller, ref data);
                return;
            }
            if (data.distance_d2_d3.x > 0x32)
            {
                Loc_14966(frameInfo, ref enemy, controller, ref data);
                return;
            }
            Loc_14998(frameInfo, ref enemy, controller, ref data);
        }

        private void Loc_149C8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            enemy.mode = 0xB;
            // Mode 0xB waits for a random time built from the mode-7 timer fields before Jab
            // stabs.
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref gameModel, enemy.MinTimerMode_7_FE, enemy.RandomTimerMode_7_FF);
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
        }

        private void Loc_149EC(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            // The throw (mode 0xC) is chosen only while Jack is inside the screen bounds; off
            // screen he falls back to the jab wait.
            if (EnemyController.IsItemInScreenBounds_1A94C(ref gameModel, ref itemModel))
            {
                enemy.mode = 0xC;
                return;
            }
            Loc_149C8(frameInfo, ref enemy, controller, ref data);
        }

        private void Loc_14998(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            enemy.mode = 8;
            // Mode 8 starts the punch chain, and Punch_8_9 counts this random timer down.
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref gameModel, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
            enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
        }

        private void Loc_14966(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            enemy.mode = 0xD;
            enemy.movementSpeed = 0x10;
            // Gives 2 when the target is above and 0 otherwise; within 1 on y, globalTimer & 2
            // gives 0 or 2 instead. Doubling turns this into direction 0 or 4, a pair that
            // Retreat_5's ^ 4 also swaps between.
            int direction = data.isTargetAbove_d1_1 ? 2 : 0;
            if (data.distance_d2_d3.y <= 1)
            {
                direction = (gameModel.globalTimer & 2);
            }
            direction += direction;
            enemy.movingDinrection = (int)direction;
            // The walk in mode 0xD lasts a random time from GetRandomValue_2 with 0x14 and 0xA.
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref gameModel, 0x14, 0xA);
        }

        private void Loc_1493A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref CharacterModel characterModel = ref enemy.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            // Off the line and either armed or closer than 0x50, a random mode is tried; if
            // SetRandomEnemyMode returns false, an armed Jack waits to jab and an unarmed one gets
            // mode 4. Farther away and unarmed, he looks for a Weapons_30 on the ground first.
            if (itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon) || data.distance_d2_d3.x < 0x50)
            {
                if (controller.SetRandomEnemyMode(ref gameModel, ref enemy))
                {
                    return;
                }
                if (itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
                {
                    Loc_149C8(frameInfo, ref enemy, controller, ref data);
                    return;
                }
                controller.SetEnemyMode_4(ref gameModel, ref enemy);
                return;
            }
            else
            {
                int itemId = controller.GetGroundWeaponToPickUp_F736(ref gameModel, ref characterModel);
                if (itemId < 0)
                {
                    Loc_14A32(frameInfo, ref enemy, controller, ref data);
                    return;
                }
                int itemCodeId = -1;
                gameModel.ActOnSubItem(itemId, delegate (ref GameModel game, ref SubItemModel subItem)
                {
                    itemCodeId = subItem.CodeId;
                });
                if(itemCodeId != SubItemModel.EntityType.Weapons_30)
                {
                    Loc_14A32(frameInfo, ref enemy, controller, ref data);
                    return;
                }
                controller.PickUpWeapon_F7AC(frameInfo, ref characterModel, itemId);

                enemy.mode = 0;
                enemy.modeTimer = 0;
                // Same pickup reset as CheckPickUpWeapon, so a later knife pull spawns a new
                // knife.
                enemy.enemySpecific_C0 = 0;
                ref SubItemModel subItemModel = ref itemModel.subItemModel;
                subItemModel.objectMode = SubItemModel.ObjectMode._22_PickUpWeapon;
                subItemModel.SetAnimation(10);
                return;
            }
        }

        private void Loc_14A32(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            // The slot is only tested here, not taken; JackPullKnifeController claims a slot
            // itself during the draw.
            if (frameInfo.Controller.GetFreeItemSlot_10F6C(ref gameModel) < 0)
            {
                Loc_14950(frameInfo, ref enemy, controller, ref data);
                return;
            }
            enemy.mode = 0xE;
        }

        private void Loc_14950(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            // Same fallback chain as the armed-or-close branch of Loc_1493A, used when no item
            // slot is free for a knife.
            if (controller.SetRandomEnemyMode(ref gameModel, ref enemy))
            {
                return;
            }
            if(itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
            {
                Loc_149C8(frameInfo, ref enemy, controller, ref data);
                return;
            }
            controller.SetEnemyMode_4(ref gameModel, ref enemy);
        }

        private void StayIdle_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
            // velocity2 is zeroed on every idle frame before the timer check.
            itemModel.velocity2 = default;
            this.SubtractTimerAndCheckArea(frameInfo, ref enemy, controller);
        }

        private void ChasePlayer_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            // Points Jack at the target, then reuses TakeRandomDirection_1 for the reach check and
            // the walk.
            Direction dir = controller.GetDirectionTowardsTarget(ref gameModel, ref enemy, ref data);
            enemy.movingDinrection = (int)dir;
            this.TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void KeepSafeDistance_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            Direction dir;
            // enemy.distance is the distance to reach; with no usable direction he idles this
            // frame.
            if (!controller.CheckDirectionToReachDistance(ref gameModel, ref enemy, ref data, (int)enemy.distance, out dir) || dir == Direction.Invalid)
            {
                this.StayIdle_0(frameInfo, ref enemy, controller, ref data);
                return;
            }
            enemy.movingDinrection = (int)dir;
            this.TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void CircleAround_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            // Overwrites the measured distance in the caller's data with enemy.distance, so
            // GetCirclingDirection works from the enemy's own value.
            data.manhattanDistance_d0 = enemy.distance;
            enemy.movingDinrection = (int)controller.GetCirclingDirection(ref gameModel, ref enemy, ref data);
            this.TakeRandomDirection_1(frameInfo, ref enemy, controller, ref data);
        }

        private void Retreat_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            Direction dir = controller.GetDirectionTowardsTarget(ref gameModel, ref enemy, ref data);
            // XOR with 4 flips bit 2 of the direction: 1 becomes 5, and 6 becomes 2.
            enemy.movingDinrection = (int)dir ^ 4;
            this.UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller, ref data);
        }

        private void Approach_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            Direction dir = controller.GetDirectionTowardsTarget(ref gameModel, ref enemy, ref data);
            // + binds tighter than &, so this is (dir + distance) & 7, kept in 0 to 7: dir 6 with
            // distance 3 gives 9 & 7 = 1.
            enemy.movingDinrection = (int)dir + enemy.distance & 7;
            this.UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller, ref data);
        }

        private void SetEnemyMode5AndRepeat_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            // After SetEnemyMode_5 picks a mode, the distance is measured again and the new mode's
            // action runs on this same frame.
            controller.SetEnemyMode_5(ref gameModel, ref enemy);
            controller.CheckDistanceToPlayers(ref gameModel, ref enemy, ref data, false);
            this.ExecuteEnemyAction(frameInfo, ref enemy, controller, ref data);
        }

        private void Punch_8_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // Each expiry steps the mode forward: 8 to 9 and 9 to 10 each throw a normal punch
            // with SE50 and a new random wait, and mode 10 is HardPunch_A.
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            enemy.mode++;
            enemy.modeTimer = EnemyController.GetRandomValue_1(ref gameModel, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
            subItemModel.objectMode = SubItemModel.ObjectMode._16_Hit;
            subItemModel.SetAnimation(AnimationId.i3A_NormalPunch);
            int enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
        }

        private void ThrowKnife(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // Back in mode 0 with timer 7, StayIdle_0 decides again on its eighth call.
            enemy.mode = 0;
            enemy.modeTimer = 7;
            subItemModel.objectMode = SubItemModel.ObjectMode._1E_ThrowWeapon;
            subItemModel.SetAnimation(0x40);
        }

        private void PullKnife(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            enemy.mode = 0;
            enemy.movingDinrection = 0;
            enemy.modeTimer = 0;
            // Clearing enemySpecific_C0 and setting object mode 26 with animation 8 starts a fresh
            // draw, which spawns a new knife.
            enemy.enemySpecific_C0 = 0;
            subItemModel.objectMode = SubItemModel.ObjectMode._1A_Raise;
            subItemModel.SetAnimation(8);
        }

        /// <summary>
        /// Wandering step that also watches the range: a vulnerable target in line and within punch
        /// reach (0x32, or 0x78 when armed) makes Jack decide at once; otherwise he walks on.
        /// </summary>
        private void TakeRandomDirection_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            bool isTargetVulnerable = false;
            gameModel.ActOnItem(enemy.homingTargetId, delegate (ref GameModel game, ref ItemModel targettedItem)
            {
                isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
            });
            if (isTargetVulnerable
                && data.distance_d2_d3.y <= 7
                && (data.distance_d2_d3.x <= 0x32
                    || (itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon) && data.distance_d2_d3.x < 0x78)))
            {
                this.CheckArea(frameInfo, ref enemy, controller);
                return;
            }
            this.UpdateMovementWithWalkAnimation(frameInfo, ref enemy, controller, ref data);
        }

        /// <summary>
        /// Mode 10, the end of the punch chain or a target closer than 24: once the timer runs
        /// out Jack throws a hard punch and drops to mode 7, which retreats.
        /// </summary>
        private void HardPunch_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // A timer of 0, as set by CheckArea for very close targets, fires on the first call.
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            enemy.mode = 7;
            enemy.modeTimer = 0;
            subItemModel.objectMode = SubItemModel.ObjectMode._16_Hit;
            subItemModel.SetAnimation(AnimationId.i3C_ThirdPunch);
            int enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm, false), 0);
        }

        /// <summary>
        /// Mode 11, armed and in reach: once the timer runs out Jack stabs with the knife (object
        /// mode 28) and decides again afterwards. A target out of reach sends him back to planning.
        /// </summary>
        private void Jab(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            // The reach check comes before the countdown, so leaving reach cancels the wait on
            // that same frame.
            if (data.distance_d2_d3.y > 7 || data.distance_d2_d3.x >= 0x78)
            {
                this.CheckArea(frameInfo, ref enemy, controller);
                return;
            }
            if (--enemy.modeTimer >= 0)
            {
                return;
            }
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItemModel.objectMode = 28;
            subItemModel.SetAnimation(AnimationId.i54_UseKnife);
            int enemyId = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE3", AudioEffect.Channel.sfx, false), 0);
        }
    }
}
