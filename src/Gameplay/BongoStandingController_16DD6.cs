/*
 * Runs Bongo's standing AI and picks its next attack. Each update counts down the enemySpecific_C0
 * cooldown, marks Bongo vulnerable and stops on a hit or grab. If a target is found, Bongo faces
 * it and runs the enemyActions entry for enemy.mode; otherwise OnAllPlayersInactive_16E26 runs.
 * The movement modes count modeTimer down, and when it expires CheckArea_16F58 chooses a mode
 * change, the hard slap (mode 8, then objectMode 22), the jump kick (objectMode 24) or the fire
 * breath (objectMode 30). The fire breath also allocates the item and the six-link sub item chain
 * that the fire throw controller launches.
 */
using System.Diagnostics;
using UnityEngine;
namespace Sor2NewEra.Gameplay;

public partial class BongoStandingController_16DD6 : IEnemyMoveController {
    /// <summary>
    /// The index is enemy.mode, so the order must match the mode numbers that the other controllers
    /// and EnemyController set; each method name ends with its index.
    /// </summary>
    private readonly EnemyController.EnemyActionMode[] enemyActions;

    /// <summary>
    /// Holds the most recently constructed controller; BongoInitializationController_16BBE calls
    /// through it.
    /// </summary>
    public static BongoStandingController_16DD6 Instance;

    public BongoStandingController_16DD6() {
        enemyActions = new EnemyController.EnemyActionMode[] {
            StayIdle_16E72_0,
            TakeRandomDirection_16F10_1,
            ChasePlayer_16F04_2,
            KeepSafeDistance_16EC2_3,
            CircleAround_16EB2_4,
            Retreat_16EDC_5,
            Approach_16EF0_6,
            SetEnemyMode5AndRepeat_16E1A_7,
            PrepareHardSlap_16F36_8,
        };

        Instance = this;
    }
    
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var gameState = ref frameInfo.EditableGameState;
        ref var characterModel = ref enemy.characterModel;
        // enemySpecific_C0 is the idle voice cooldown that StayIdle_16E72_0 sets to 80, so it
        // drops by one per update.
        if (enemy.enemySpecific_C0 != 0) {
            enemy.enemySpecific_C0--;
        }
        
        ref var item = ref characterModel.itemModel;
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
        item.velocity3.y = 0;

        if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel)) {
            return;
        }

        EnemyController.CheckDistanceData data = default;
        
        // A failed full check does not stop Bongo: OnAllPlayersInactive_16E26 retries with a
        // non-full check.
        if (!controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, fullCheck: true)) {
            OnAllPlayersInactive_16E26(frameInfo, ref enemy, controller);
            return;
        }
        
        // Targetted player is on my sight
        controller.UpdateOrientation(ref gameState, ref enemy, data.isTargetToTheRight_d1_0);

        ExecuteEnemyAction_16DFA(frameInfo, ref enemy, controller, ref data);
    }

    private void ExecuteEnemyAction_16DFA(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        // A mode outside 0 to 8 logs an error, and Bongo does nothing for this update.
        if (enemy.mode >= 0 && enemy.mode < enemyActions.Length) {
            enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
            return;
        }

        UnityEngine.Debug.LogError("Invalid Bongo enemy mode " + enemy.mode);
    }

    /// <summary>
    /// Runs when the full check finds no target. A non-full hit sets modeTimer to 2 and walks
    /// toward a distance of 136 at speed 12. The walk decrements the timer to 1, so the timer only
    /// expires if this path keeps failing.
    /// </summary>
    private void OnAllPlayersInactive_16E26(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var gameState = ref frameInfo.EditableGameState;
        EnemyController.CheckDistanceData data = default;
        if (controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false)) {
            controller.UpdateOrientation(ref gameState, ref enemy, data.isTargetToTheRight_d1_0);
            enemy.modeTimer = 2;
            
            // Without a usable direction, Bongo idles instead; StayIdle_16E72_0 then decrements
            // the same timer.
            if (!controller.CheckDirectionToReachDistance(ref gameState, ref enemy, ref data, 136, out var direction) || direction == Direction.Invalid) {
                StayIdle_16E72_0(frameInfo, ref enemy, controller, ref data);
                return;
            }
            
            enemy.movingDinrection = (int)direction;
            enemy.movementSpeed = 12;
            UpdateMovementWithWalkAnimation_16F2A_8(frameInfo, ref enemy, controller, ref data);
            return;
        }

        // A modeTimer of 1 is what the non-full branch above leaves after one walk update. If that
        // branch then fails, SetInactivityEnemyMode_0_Or_1 decides; modes other than 0 and 1
        // always go there.
        if (enemy.modeTimer != 1) {
            if (enemy.mode == 0) {
                StayIdle_16E72_0(frameInfo, ref enemy, controller, ref data);
                return;
            }

            if (enemy.mode == 1) {
                UpdateMovementWithWalkAnimation_16F2A_8(frameInfo, ref enemy, controller, ref data);
                return;
            }
        }

        controller.SetInactivityEnemyMode_0_Or_1(ref gameState, ref enemy);
    }
    
    private void StayIdle_16E72_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        ref var itemModel = ref enemy.characterModel.itemModel;
        itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
        
        // Decrement before the test: after modeTimer is set to 50, the timer reaches -1 on the
        // 51st idle update and CheckArea_16F58 picks the next move.
        if (--enemy.modeTimer < 0) {
            CheckArea_16F58(frameInfo, ref enemy, controller);
            return;
        }

        // While the cooldown runs, Bongo stands silently and only the timer counts.
        if (enemy.enemySpecific_C0 != 0) {
            return;
        }

        // Restarting the idle sets an 80-update voice cooldown and a 50-update timer, so a
        // 50-update idle cycle with no voice follows after every voiced one.
        enemy.enemySpecific_C0 = 80;
        enemy.modeTimer = 50;
        int enemyId = itemModel.subItemModel.objectIndex;
        frameInfo.Schedule(new IUpdateFrameControllableInfo.EffectCreator(() => {
            return new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "33", AudioEffect.Channel.voice, false);
        }), 0);
    }

    private void TakeRandomDirection_16F10_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        bool isTargetVulnerable = false;
        frameInfo.EditableGameState.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) => {
            isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
        });
        
        // A vulnerable target within 6 vertically and under 160 horizontally makes Bongo choose an
        // attack right away. Otherwise it walks in the current movingDinrection, which modes 2 to
        // 4 set before calling this.
        if (isTargetVulnerable && data.distance_d2_d3.y <= 6 && data.distance_d2_d3.x < 160) {
            CheckArea_16F58(frameInfo, ref enemy, controller);
        } else {
            UpdateMovementWithWalkAnimation_16F2A_8(frameInfo, ref enemy, controller, ref data);
        }
    }

    private void ChasePlayer_16F04_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
        enemy.movingDinrection = (int)direction;
        TakeRandomDirection_16F10_1(frameInfo, ref enemy, controller, ref data);
    }

    private void KeepSafeDistance_16EC2_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        // enemy.distance is the distance to keep here; a failed call or Direction.Invalid makes
        // Bongo idle instead.
        if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out Direction directionToReachDistance) || directionToReachDistance == Direction.Invalid) {
            StayIdle_16E72_0(frameInfo, ref enemy, controller, ref data);
        } else {
            enemy.movingDinrection = (int)directionToReachDistance;
            TakeRandomDirection_16F10_1(frameInfo, ref enemy, controller, ref data);
        }
    }

    private void CircleAround_16EB2_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        // The measured distance in data is overwritten with enemy.distance before
        // GetCirclingDirection reads data. The later check in TakeRandomDirection_16F10_1 uses
        // distance_d2_d3, not this field.
        data.manhattanDistance_d0 = enemy.distance;
        enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
        TakeRandomDirection_16F10_1(frameInfo, ref enemy, controller, ref data);
    }

    private void Retreat_16EDC_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
        // XOR with 4 swaps 0 and 4, 1 and 5, 2 and 6, and 3 and 7, so direction 2 becomes 6.
        enemy.movingDinrection = ((int)direction ^ 4);
        UpdateMovementWithWalkAnimation_16F2A_8(frameInfo, ref enemy, controller, ref data);
    }

    private void Approach_16EF0_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        var direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
        // Addition binds tighter than &, so the sum wraps into 0 to 7: direction 6 with a distance
        // of 3 gives 9 & 7 = 1.
        enemy.movingDinrection = (int)direction + enemy.distance & 7;
        UpdateMovementWithWalkAnimation_16F2A_8(frameInfo, ref enemy, controller, ref data);
    }

    /// <summary>
    /// The mode is changed and then dispatched again in the same update, using data refreshed by a
    /// non-full check.
    /// </summary>
    private void SetEnemyMode5AndRepeat_16E1A_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        ref var gameState = ref frameInfo.EditableGameState;
        controller.SetEnemyMode_5(ref gameState, ref enemy);
        controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false);
        ExecuteEnemyAction_16DFA(frameInfo, ref enemy, controller, ref data);
    }

    private void PrepareHardSlap_16F36_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        // The wind-up lasts modeTimer + 1 calls: a timer of 3 returns at 2, 1 and 0, and the slap
        // starts on the fourth call, at -1.
        if (--enemy.modeTimer >= 0) {
            return;
        }

        ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
        enemy.mode = 0;
        enemy.modeTimer = 0;
        subItemModel.objectMode = 22;
        subItemModel.SetAnimation(50);
    }

    private void UpdateMovementWithWalkAnimation_16F2A_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        // Every walking mode ends here, so walking also counts modeTimer down toward
        // CheckArea_16F58.
        controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 2);
        SubtractTimerAndCheckArea_16EA8(frameInfo, ref enemy, controller);
    }

    private void SubtractTimerAndCheckArea_16EA8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        if (--enemy.modeTimer < 0) {
            CheckArea_16F58(frameInfo, ref enemy, controller);
        }
    }
    
    private void CheckArea_16F58(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var gameState = ref frameInfo.EditableGameState;
        EnemyController.CheckDistanceData data = default;

        if (!controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, fullCheck: true)) {
            controller.SetEnemyMode_0(ref gameState, ref enemy);
            return;
        }

        // A target more than 184 away in Manhattan distance sends Bongo to mode 6 instead of
        // attacking.
        if (data.manhattanDistance_d0 > 184) {
            controller.SetEnemyMode_6(ref gameState, ref enemy);
            return;
        }

        bool isTargetVulnerable = false;
        frameInfo.EditableGameState.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) => {
            isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
        });
        
        // Bongo does not attack a target that is more than 7 away vertically or is not vulnerable.
        // A new random mode is tried, and the fire breath is used when SetRandomEnemyMode returns
        // false.
        if (data.distance_d2_d3.y > 7 || !isTargetVulnerable) {
            if (!controller.SetRandomEnemyMode(ref gameState, ref enemy)) {
                PrepareFireBreath_16FF8(frameInfo, ref enemy, controller, ref data);
            }
            return;
        }

        // At x = 49 the hard slap wind-up starts; at x = 50 or more, loc_16FC0 chooses between the
        // fire breath and the jump kick.
        if (data.distance_d2_d3.x < 50) {
            loc_16F8E(frameInfo, ref enemy, controller, ref data);
        } else {
            loc_16FC0(frameInfo, ref enemy, controller, ref data);
        }
    }

    /// <summary>
    /// Resets mode and modeTimer so that the standing update after the kick starts with an expired
    /// idle timer.
    /// </summary>
    private void InitJumpKick_16FC8(ref EnemyModel enemy) {
        ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
        enemy.mode = 0;
        enemy.modeTimer = 0;
        subItemModel.SetAnimation(56);
        subItemModel.objectMode = 24;
    }

    private void PrepareFireBreath_16FF8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        var gameController = frameInfo.Controller;
        ref var gameState = ref frameInfo.EditableGameState;
        ref var characterModel = ref enemy.characterModel;
        ref var itemModel = ref characterModel.itemModel;
        ref var subItemModel = ref itemModel.subItemModel;
        
        // With no target from the non-full check, the fire breath falls back to the jump kick.
        if (!controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false)) {
            InitJumpKick_16FC8(ref enemy);
            return;
        }
        
        KnifeGalsiaController.Sub_F618(frameInfo, ref enemy, controller, ref data);

        // Adding half of each component scales velocity by about 1.5. With an arithmetic shift,
        // 65536 becomes 98304, -65536 becomes -98304, and -3 becomes -5 because -3 >> 1 = -2.
        itemModel.velocity.x += (itemModel.velocity.x >> 1);
        itemModel.velocity.y += (itemModel.velocity.y >> 1);
        // A velocity.x of zero leaves Bongo facing left.
        subItemModel.IsFacingRight = itemModel.velocity.x > 0;
        
        enemy.mode = 0;
        // The animation and objectMode are set before the slot check, so a slot shortage below
        // overrides them with the jump kick.
        subItemModel.SetAnimation(52);
        subItemModel.objectMode = 30;
        
        int freeSubItemSlot = gameController.GetFreeItemSlot_10F6C(ref gameState);
        // One free item and at least six free sub item slots are needed, since the loop below
        // takes exactly six.
        if (freeSubItemSlot < 0 || gameController.GetNumberOfFreeSubItemSlots(ref gameState) < 6) {
            InitJumpKick_16FC8(ref enemy);
            return;
        }
        
        // The fire throw controller walks the flame chain starting from this slot.
        characterModel.lastAttackedCharacterId = freeSubItemSlot;
        
        int objectIndex = subItemModel.objectIndex;
        int objectEntityId = subItemModel.entityType;
        IntVector2Model position = itemModel.position;
        
        gameState.ActOnItem(freeSubItemSlot, (ref GameModel game, ref ItemModel item) => {
            ref var subItem = ref item.subItemModel;
            // grenadeVelocity_78 stores Bongo's objectIndex in the new item.
            item.grenadeVelocity_78 = objectIndex;

            subItem.objectMode = 34;
            subItem.pack = ContentPacks.OriginalPackHash;
            subItem.entityType = objectEntityId;
            subItem.ignoreRendering = true;
            
            subItem.currentAnimationId = -1;
            item.status1 = 0;
            item.status5 = 0;
            
            item.position = position;
            item.position.y += 65536;
            subItem.screenPosition = item.position;

            item.velocity2 = IntVector2Model.zero;
            item.velocity3 = IntVector2Model.zero;
            // killCount for the new item is set to 150.
            item.killCount = 150;

            // The chain starts at the new item's own sub item. Each pass takes a free sub item,
            // hides it, links the previous link to it and moves on.
            int finalItemSubItemSlot = subItem.objectIndex;
            for (int i = 0; i < 6; i++) {
                int localSubItemSlot = gameController.GetFreeSubItemSlot(ref game);
                game.ActOnSubItem(localSubItemSlot, (ref GameModel game, ref SubItemModel subItem) => {
                    subItem.objectMode = 34;
                    subItem.pack = ContentPacks.OriginalPackHash;
                    subItem.entityType = objectEntityId;
                    subItem.ignoreRendering = true;
                });
                
                game.ActOnSubItem(finalItemSubItemSlot, (ref GameModel game, ref SubItemModel subItem) => {
                    subItem.referencedObjectId = localSubItemSlot;
                });
                
                finalItemSubItemSlot = localSubItemSlot;
            }

            // -1 ends the chain; the fire throw controller's walk stops when it meets a negative
            // index.
            game.ActOnSubItem(finalItemSubItemSlot, (ref GameModel game, ref SubItemModel subItem) => {
                subItem.referencedObjectId = -1;
            });
        });
    }

    /// <summary>
    /// Close target (under 50 across): the hard slap of mode 8 after a random wind-up.
    /// </summary>
    private void loc_16F8E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        enemy.mode = 8;
        enemy.modeTimer = EnemyController.GetRandomValue_1(ref frameInfo.EditableGameState, enemy.MinTimerMode_6_FC, enemy.RandomTimerMode_6_FD);
    }

    /// <summary>
    /// Farther target: the jump kick, or the fire breath when the roll falls under
    /// MinTimerMode_6_FC out of 256.
    /// </summary>
    private void loc_16FC0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data) {
        // The low byte of ScrambleNumber is 0 to 255. With MinTimerMode_6_FC = 64, values 0 to 63
        // choose the fire breath and values 64 to 255 choose the jump kick.
        if ((frameInfo.EditableGameState.ScrambleNumber() & 0xFF) < enemy.MinTimerMode_6_FC) {
            PrepareFireBreath_16FF8(frameInfo, ref enemy, controller, ref data);
            return;
        }
        InitJumpKick_16FC8(ref enemy);
    }
}
