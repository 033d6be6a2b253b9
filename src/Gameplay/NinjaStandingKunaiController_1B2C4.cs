/*
 * Runs one frame of a ninja enemy's behaviour. UpdateMove handles hits and grabs, measures the
 * distance to the players and turns the ninja toward the target, then dispatches on enemy.mode
 * through a table of twelve handlers. The walking and idle handlers count enemy.modeTimer down,
 * and once it drops below zero they call CheckArea. CheckArea chooses the next mode from the
 * target's distance, vulnerability and vertical motion. The choices are a walk, the kunai sequence
 * of modes 9, 10 and 11, a launch with a preset velocity through loc_1B5E0, or an evade that
 * writes two shadow copies of the ninja into free enemy slots. Handlers share state through the
 * EnemyModel passed by ref, and enemy.distance means something different in each mode that reads
 * it.
 */
using System;

namespace Sor2NewEra.Gameplay;

public partial class NinjaStandingKunaiController_1B2C4 : IEnemyMoveController
{
    /// <summary>
    /// The index into this array is enemy.mode, so the order of the entries is the numbering of the
    /// modes.
    /// </summary>
    private readonly EnemyController.EnemyActionMode[] enemyActions;

    /// <summary>
    /// Points to the most recently constructed instance, because the constructor overwrites it.
    /// </summary>
    public static NinjaStandingKunaiController_1B2C4 Instance;

    public NinjaStandingKunaiController_1B2C4()
    {
        // Modes 9 and 10 share one handler, which increments enemy.mode, so a stab in mode 9 is
        // followed by a second stab in mode 10.
        enemyActions = new EnemyController.EnemyActionMode[12]
        {
            StayIdle_1B348_0,
            TakeRandomDirection_1B3E8_1,
            ChasePlayer_1B3DA_2,
            KeepSafeDistance_1B392_3,
            CircleAround_1B380_4,
            Retreat_1B3AE_5,
            Approach_1B3C4_6,
            SetEnemyMode5AndRepeat_1B306_7,
            UpdateMovementWithWalkAnimation_1B408_8,
            Kunai_1B416_9_A,
            Kunai_1B416_9_A,
            KunaiRoll_1B438_B
        };
        // Set last, so Instance only points at an object whose table is already filled.
        Instance = this;
    }

    /// <summary>
    /// Dispatches on enemy.mode. Besides UpdateMove, it is called from mode 7, which changes the
    /// mode first so that the new mode runs in the same frame.
    /// </summary>
    private void ExecuteEnemyAction_1B2E0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
        {
            // The same data is passed through, so handlers work from the distance measured earlier
            // in this frame.
            enemyActions[enemy.mode](frameInfo, ref enemy, controller, ref data);
        }
        else
        {
            // An out-of-range mode runs nothing, so the enemy keeps its state until something else
            // changes enemy.mode.
            UnityEngine.Debug.LogError((object)("Invalid Ninja (Kunai) enemy mode " + enemy.mode));
        }
    }

    /// <summary>
    /// Fallback used when UpdateMove's distance check fails. It measures again with false as the
    /// last flag, where UpdateMove passes true, and either walks toward a distance of 128 or idles.
    /// </summary>
    private void OnAllPlayersInactive_1B314(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
        if (controller.CheckDistanceToPlayers(ref editableGameState, ref enemy, ref data, false))
        {
            // This path uses its own fresh data, so it sets the orientation here rather than
            // relying on UpdateMove's orientation step.
            controller.UpdateOrientation(ref editableGameState, ref enemy, data.isTargetToTheRight_d1_0);
            // The timer is set before either handler below runs. Both handlers tick it once, from
            // 2 to 1, so CheckArea does not run again on this frame.
            enemy.modeTimer = 2;
            Direction dir;
            if (controller.CheckDirectionToReachDistance(ref editableGameState, ref enemy, ref data, 128, out dir) && dir != Direction.Invalid)
            {
                enemy.movingDinrection = (int)dir;
                enemy.movementSpeed = 12;
                // The direction and speed are written first because the walk handler moves the
                // enemy using these fields.
                UpdateMovementWithWalkAnimation_1B408_8(frameInfo, ref enemy, controller, ref data);
            }
            else
            {
                StayIdle_1B348_0(frameInfo, ref enemy, controller, ref data);
            }
        }
        else
        {
            StayIdle_1B348_0(frameInfo, ref enemy, controller, ref data);
        }
    }

    /// <summary>
    /// Mode 0. The enemy stands still and counts down toward the next CheckArea decision.
    /// </summary>
    private void StayIdle_1B348_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref ItemModel itemModel = ref enemy.characterModel.itemModel;
        itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
        // Clearing velocity2 stops any leftover walking motion from earlier modes.
        itemModel.velocity2 = IntVector2Model.zero;
        SubtractTimerAndCheckArea_1B364(frameInfo, ref enemy, controller);
    }

    /// <summary>
    /// Mode 1, also the tail of modes 2, 3 and 4 once they have set movingDinrection. If the target
    /// is open and close enough, it re-decides at once; otherwise it keeps walking.
    /// </summary>
    private void TakeRandomDirection_1B3E8_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        ref ItemModel itemModel = ref enemy.characterModel.itemModel;
        bool isTargetVulnerable = false;
        editableGameState.ActOnItem(enemy.homingTargetId, delegate(ref GameModel game, ref ItemModel targettedItem)
        {
            isTargetVulnerable = ((Enum)targettedItem.status1).HasFlag((Enum)ObjectStatus1.b7_Vulnerable);
        });
        // Example: the target is vulnerable, the ninja's invincibilityTimer is 0 and the distance
        // is x=150, y=5. CheckArea runs this frame instead of waiting for modeTimer to run out.
        if (isTargetVulnerable && itemModel.invincibilityTimer == 0 && data.distance_d2_d3.y <= 7 && data.distance_d2_d3.x < 200)
        {
            CheckArea_1B45A(frameInfo, ref enemy, controller);
        }
        else
        {
            UpdateMovementWithWalkAnimation_1B408_8(frameInfo, ref enemy, controller, ref data);
        }
    }

    /// <summary>
    /// Mode 2 steers straight at the target and then applies mode 1's early-decision test.
    /// </summary>
    private void ChasePlayer_1B3DA_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        Direction directionTowardsTarget = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
        enemy.movingDinrection = (int)directionTowardsTarget;
        TakeRandomDirection_1B3E8_1(frameInfo, ref enemy, controller, ref data);
    }

    /// <summary>
    /// Mode 3 uses enemy.distance as the distance to move to. If no valid direction is found, the
    /// ninja idles instead.
    /// </summary>
    private void KeepSafeDistance_1B392_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        if (controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out var dir) && dir != Direction.Invalid)
        {
            enemy.movingDinrection = (int)dir;
            TakeRandomDirection_1B3E8_1(frameInfo, ref enemy, controller, ref data);
        }
        else
        {
            StayIdle_1B348_0(frameInfo, ref enemy, controller, ref data);
        }
    }

    /// <summary>
    /// Mode 4 writes enemy.distance over the measured manhattan distance in data before
    /// GetCirclingDirection reads data.
    /// </summary>
    private void CircleAround_1B380_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        data.manhattanDistance_d0 = enemy.distance;
        enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
        TakeRandomDirection_1B3E8_1(frameInfo, ref enemy, controller, ref data);
    }

    private void Retreat_1B3AE_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        Direction directionTowardsTarget = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
        // XOR with 4 flips bit 2. With directions numbered 0 to 7, as the & 7 in mode 6 implies, 1
        // becomes 5 and 6 becomes 2.
        enemy.movingDinrection = (int)directionTowardsTarget ^ 4;
        UpdateMovementWithWalkAnimation_1B408_8(frameInfo, ref enemy, controller, ref data);
    }

    private void Approach_1B3C4_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        Direction directionTowardsTarget = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
        // Mode 6 uses enemy.distance as a rotation in direction steps and wraps the result to
        // 0..7. Example: a toward-target direction of 6 with a distance of 3 gives 9 & 7 = 1.
        enemy.movingDinrection = (int)(directionTowardsTarget + enemy.distance) & 7;
        UpdateMovementWithWalkAnimation_1B408_8(frameInfo, ref enemy, controller, ref data);
    }

    /// <summary>
    /// Mode 7 lets SetEnemyMode_5 choose a new mode, remeasures the distance with false as the
    /// flag, and runs the new mode's handler in this same frame.
    /// </summary>
    private void SetEnemyMode5AndRepeat_1B306_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        controller.SetEnemyMode_5(ref editableGameState, ref enemy);
        controller.CheckDistanceToPlayers(ref editableGameState, ref enemy, ref data, false);
        ExecuteEnemyAction_1B2E0(frameInfo, ref enemy, controller, ref data);
    }

    private void UpdateMovementWithWalkAnimation_1B408_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // Mode 8 and the walking paths move by the current movingDinrection and movementSpeed,
        // with 4 passed to UpdateEnemyMoveInertia, and then tick the timer.
        controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
        SubtractTimerAndCheckArea_1B364(frameInfo, ref enemy, controller);
    }

    /// <summary>
    /// Mode 11 is the wait after the kunai. When it ends, the ninja returns to mode 0 with object
    /// mode 50 and animation 54.
    /// </summary>
    private void KunaiRoll_1B438_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        int num = --enemy.modeTimer;
        if (num < 0)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            enemy.mode = 0;
            // With modeTimer at 0, the first mode 0 tick that runs drops it to -1 and calls
            // CheckArea at once.
            enemy.modeTimer = 0;
            subItemModel.objectMode = 50;
            subItemModel.SetAnimation(54);
        }
    }

    /// <summary>
    /// The shared countdown used by the idle and walk handlers. It runs after their animation has
    /// been set, so the flashing animation set here replaces it while the ninja is invincible.
    /// </summary>
    private void SubtractTimerAndCheckArea_1B364(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref ItemModel itemModel = ref enemy.characterModel.itemModel;
        if (itemModel.invincibilityTimer != 0)
        {
            itemModel.subItemModel.SetAnimation(AnimationId.i74_Flashing);
        }
        if (--enemy.modeTimer < 0)
        {
            CheckArea_1B45A(frameInfo, ref enemy, controller);
        }
    }

    /// <summary>
    /// The decision point. The guards run in order: invincible, no reachable player, too far away,
    /// target not open. After them, the x distance picks the attack. Example: the target is
    /// vulnerable and on the ground at x=65, y=3, which falls in the 60–69 band, so loc_1B532 sends
    /// the ninja straight to mode 11.
    /// </summary>
    private void CheckArea_1B45A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        ref ItemModel itemModel = ref enemy.characterModel.itemModel;
        ref SubItemModel subItemModel = ref itemModel.subItemModel;
        if (itemModel.invincibilityTimer != 0)
        {
            loc_1B474(ref editableGameState, ref enemy, controller);
            return;
        }
        // The standing animation is set before any branch, so every handler chosen below starts
        // from that animation unless it sets its own.
        subItemModel.SetAnimation(AnimationId.i0_Standing);
        // A fresh measurement with true as the flag, so the decision does not depend on data that
        // the calling mode changed, such as mode 4's overwritten manhattan distance.
        EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
        if (!controller.CheckDistanceToPlayers(ref editableGameState, ref enemy, ref data, true))
        {
            loc_1B474(ref editableGameState, ref enemy, controller);
            return;
        }
        if (data.manhattanDistance_d0 > 192)
        {
            controller.SetEnemyMode_6(ref editableGameState, ref enemy);
            return;
        }
        bool isTargetVulnerable = false;
        editableGameState.ActOnItem(enemy.homingTargetId, delegate(ref GameModel game, ref ItemModel item)
        {
            isTargetVulnerable = ((Enum)item.status1).HasFlag((Enum)ObjectStatus1.b7_Vulnerable);
        });
        // If the target is not vulnerable or is more than 7 away on y, the ninja does not attack.
        // If SetRandomEnemyMode returns false, mode 3 is set through SetEnemyMode_3.
        if (!isTargetVulnerable || data.distance_d2_d3.y > 7)
        {
            if (!controller.SetRandomEnemyMode(ref editableGameState, ref enemy))
            {
                controller.SetEnemyMode_3(ref editableGameState, ref enemy);
            }
        }
        else if (data.distance_d2_d3.x < 60)
        {
            loc_1B510(frameInfo, ref enemy, controller, ref data);
        }
        else if (data.distance_d2_d3.x < 70)
        {
            loc_1B532(frameInfo, ref enemy, controller, ref data);
        }
        else if (data.distance_d2_d3.x < 150)
        {
            loc_1B554(frameInfo, ref enemy, controller, ref data);
        }
        else if (data.distance_d2_d3.x < 200)
        {
            loc_1B596(frameInfo, ref enemy, controller, ref data);
        }
        else
        {
            loc_1B4DC(frameInfo, ref enemy, controller, ref data);
        }
    }

    /// <summary>
    /// Sets mode 1 through SetEnemyMode_1. The animation is then set to flashing again when the
    /// ninja is invincible, because CheckArea has been bypassed.
    /// </summary>
    private void loc_1B474(ref GameModel game, ref EnemyModel enemy, EnemyController controller)
    {
        ref ItemModel itemModel = ref enemy.characterModel.itemModel;
        controller.SetEnemyMode_1(ref game, ref enemy);
        if (itemModel.invincibilityTimer != 0)
        {
            itemModel.subItemModel.SetAnimation(AnimationId.i74_Flashing);
        }
    }

    /// <summary>
    /// Band below 60 on x. If the target's velocity3.y is non-zero, the ninja evades; otherwise it
    /// starts the mode 9 kunai sequence.
    /// </summary>
    private void loc_1B510(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        bool isOpponentInTheAir = false;
        editableGameState.ActOnItem(enemy.homingTargetId, delegate(ref GameModel game, ref ItemModel item)
        {
            isOpponentInTheAir = item.velocity3.y != 0;
        });
        if (isOpponentInTheAir)
        {
            Evade_1B608(frameInfo, ref enemy, controller, ref data);
            return;
        }
        enemy.mode = 9;
        // Both bounds are MinTimerMode_6_FC, so the wind-up length is chosen from a range with
        // equal ends.
        enemy.modeTimer = EnemyController.GetRandomValue_1(ref editableGameState, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
    }

    /// <summary>
    /// Band 60–69 on x. This is the same as the band below 60 except that it goes straight to mode
    /// 11, skipping both stabs.
    /// </summary>
    private void loc_1B532(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        bool isOpponentInTheAir = false;
        editableGameState.ActOnItem(enemy.homingTargetId, delegate(ref GameModel game, ref ItemModel item)
        {
            isOpponentInTheAir = item.velocity3.y != 0;
        });
        if (isOpponentInTheAir)
        {
            Evade_1B608(frameInfo, ref enemy, controller, ref data);
            return;
        }
        enemy.mode = 11;
        enemy.modeTimer = EnemyController.GetRandomValue_1(ref editableGameState, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
    }

    /// <summary>
    /// Spawns two shadow copies and makes the ninja invincible. If no free slot is found, it falls
    /// back to the mode 8 walk from loc_1B4DC.
    /// </summary>
    private void Evade_1B608(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        ref ItemModel itemModel = ref enemy.characterModel.itemModel;
        ref SubItemModel subItemModel = ref itemModel.subItemModel;
        GameController controller2 = frameInfo.Controller;
        int freeEnemySlot = controller2.GetFreeEnemySlot(ref editableGameState, false);
        if (freeEnemySlot == -1)
        {
            loc_1B4DC(frameInfo, ref enemy, controller, ref data);
            return;
        }
        // Set before the copy is made, so each shadow starts from 40 and is lowered to 38 by
        // NinjaShadow_1B648.
        itemModel.invincibilityTimer = 40;
        NinjaShadow_1B648(frameInfo, ref enemy, controller, freeEnemySlot);
        int objectIndex = subItemModel.objectIndex;
        editableGameState.ActOnCharacter(freeEnemySlot, delegate(ref GameModel game, ref CharacterModel character)
        {
            // The first shadow stores the ninja's objectIndex.
            character.lastAttackedCharacterId = objectIndex;
        });
        // This is asked for only after the first copy has been written into freeEnemySlot. If it
        // fails, the first shadow and the 40-frame invincibility stay in place while the ninja
        // walks.
        int freeEnemySlot2 = controller2.GetFreeEnemySlot(ref editableGameState, false);
        if (freeEnemySlot2 == -1)
        {
            loc_1B4DC(frameInfo, ref enemy, controller, ref data);
            return;
        }
        NinjaShadow_1B648(frameInfo, ref enemy, controller, freeEnemySlot2);
        editableGameState.ActOnCharacter(freeEnemySlot2, delegate(ref GameModel game, ref CharacterModel character)
        {
            // The second shadow stores freeEnemySlot, the first shadow's enemy slot number. That
            // number is one less than the first shadow's objectIndex, which NinjaShadow_1B648 sets
            // to slot + 1.
            character.lastAttackedCharacterId = freeEnemySlot;
        });
        controller.SetEnemyMode_1(ref editableGameState, ref enemy);
        subItemModel.SetAnimation(AnimationId.i74_Flashing);
        frameInfo.Schedule(delegate
        {
            return new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "49", AudioEffect.Channel.voice, false);
        }, 0);
    }

    /// <summary>
    /// Band 70–149 on x. A byte from ScrambleNumber decides between SetEnemyMode_4 and a launch.
    /// With RandomTimerMode_7_FF at 64, the values 0..63 launch, which is 64 out of 256, or one
    /// time in four.
    /// </summary>
    private void loc_1B554(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        _ = frameInfo.Controller;
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        ref CharacterModel characterModel = ref enemy.characterModel;
        ref ItemModel itemModel = ref characterModel.itemModel;
        if ((editableGameState.ScrambleNumber() & 0xFF) >= enemy.RandomTimerMode_7_FF)
        {
            controller.SetEnemyMode_4(ref editableGameState, ref enemy);
            return;
        }
        // The x velocity is 0, so loc_1B5E0's mirroring only changes the sign of
        // lastAttackedCharacterId on this path.
        itemModel.velocity.y = -262144;
        itemModel.velocity.x = 0;
        characterModel.lastAttackedCharacterId = 20480;
        enemy.modeTimer = EnemyController.GetRandomValue_2(ref editableGameState, 20, 20);
        // enemy.distance is set to 6 here and to 20 on the longer launch in loc_1B596, in the same
        // field that modes 3, 4 and 6 read.
        enemy.distance = 6;
        loc_1B5E0(ref enemy);
    }

    /// <summary>
    /// Finishes either launch. The caller sets the velocity and lastAttackedCharacterId for a ninja
    /// facing right, and this method negates both when he faces left.
    /// </summary>
    private void loc_1B5E0(ref EnemyModel enemy)
    {
        ref CharacterModel characterModel = ref enemy.characterModel;
        ref ItemModel itemModel = ref characterModel.itemModel;
        ref SubItemModel subItemModel = ref itemModel.subItemModel;
        // Mode 0 keeps the caller's modeTimer, so idle ticks continue from that value.
        enemy.mode = 0;
        if (!subItemModel.IsFacingRight)
        {
            itemModel.velocity.x *= -1;
            characterModel.lastAttackedCharacterId *= -1;
        }
        subItemModel.SetAnimation(AnimationId.i28_Unknown28);
        subItemModel.objectMode = 58;
    }

    /// <summary>
    /// Band 150–199 on x. It first evades a target with non-zero vertical velocity, then makes the
    /// same random choice as loc_1B554 with a larger launch velocity and a longer timer.
    /// </summary>
    private void loc_1B596(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        _ = frameInfo.Controller;
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        ref CharacterModel characterModel = ref enemy.characterModel;
        ref ItemModel itemModel = ref characterModel.itemModel;
        bool isOpponentInTheAir = false;
        editableGameState.ActOnItem(enemy.homingTargetId, delegate(ref GameModel game, ref ItemModel item)
        {
            isOpponentInTheAir = item.velocity3.y != 0;
        });
        if (isOpponentInTheAir)
        {
            Evade_1B608(frameInfo, ref enemy, controller, ref data);
        }
        else if ((editableGameState.ScrambleNumber() & 0xFF) >= enemy.RandomTimerMode_7_FF)
        {
            controller.SetEnemyMode_4(ref editableGameState, ref enemy);
        }
        else
        {
            itemModel.velocity = new IntVector2Model(98304, -327680);
            characterModel.lastAttackedCharacterId = 16384;
            enemy.modeTimer = EnemyController.GetRandomValue_2(ref editableGameState, 30, 30);
            enemy.distance = 20;
            loc_1B5E0(ref enemy);
        }
    }

    /// <summary>
    /// Mode 8 walk at speed 16, used beyond 200 on x and as the evade fallback.
    /// </summary>
    private void loc_1B4DC(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        ref GameModel editableGameState = ref frameInfo.EditableGameState;
        enemy.mode = 8;
        enemy.movementSpeed = 16;
        // The code here only produces 0 or 2 before doubling. When |y| is 1 or less, bit 1 of
        // globalTimer replaces the above-or-below test. Example: globalTimer 6 gives 6 & 2 = 2,
        // which is doubled to 4.
        int num = (data.isTargetAbove_d1_1 ? 2 : 0);
        if (data.distance_d2_d3.y <= 1)
        {
            num = editableGameState.globalTimer & 2;
        }
        num += num;
        enemy.movingDinrection = num;
        // Walks for 15 to 20 frames, by the bounds passed to GetRandomValue_2, before CheckArea is
        // reached again.
        enemy.modeTimer = EnemyController.GetRandomValue_2(ref editableGameState, 15, 20);
    }
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
        // Entry point for each frame. Hits and grabs are handled before anything else, so a frame
        // in which the ninja is hit or grabbed runs no mode handler.
        ref GameModel game = ref frameInfo.EditableGameState;
        // The unarmed controller already made him vulnerable and grounded this frame.
        if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
        {
            return;
        }
        EnemyController.CheckDistanceData data = default(EnemyController.CheckDistanceData);
        // If no player is found with the true flag, the fallback remeasures on its own, and this
        // frame's data is discarded.
        if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, true))
        {
            OnAllPlayersInactive_1B314(frameInfo, ref enemy, controller);
            return;
        }
        // Orientation is updated before dispatch, so every mode handler sees the ninja facing the
        // current target.
        controller.UpdateOrientation(ref game, ref enemy, data.isTargetToTheRight_d1_0);
        ExecuteEnemyAction_1B2E0(frameInfo, ref enemy, controller, ref data);
    }

    /// <summary>
    /// Modes 9 and 10: after the wind-up timer he stabs with the kunai (mode 36) and moves on to the next mode,
    /// so mode 10 strikes a second time and mode 11 follows.
    /// </summary>
    private void Kunai_1B416_9_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
    {
        // The game state is needed here only for the random timer below.
        ref GameModel game = ref frameInfo.EditableGameState;
        ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
        // Example: with modeTimer 3, the handler returns three times as the timer goes 2, 1, 0,
        // and the stab happens on the fourth call, when it reaches -1.
        if (--enemy.modeTimer >= 0)
        {
            return;
        }
        // This is how mode 9 becomes mode 10 and mode 10 becomes mode 11, since both table entries
        // point here.
        ++enemy.mode;
        enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
        subItem.objectMode = 36;
        subItem.SetAnimation(AnimationId.i5C_UseKunai);
        // Copied into a plain int because a lambda cannot capture a ref local such as subItem.
        int objectIndex = subItem.objectIndex;
        frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
    }

    /// <summary>
    /// Copies this ninja into a free enemy slot as one of the evade shadows (mode 54), keeping its
    /// spawn position in otherwise unused counters. The sword ninja's shadows use his own animation.
    /// </summary>
    internal static void NinjaShadow_1B648(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int shadowEnemyIndex, AnimationId animation = AnimationId.i74_Flashing)
    {
        // The shadow's object index is its enemy slot plus one. Evade relies on this offset when
        // it links the two shadows.
        int shadowObjectIndex = shadowEnemyIndex + 1;
        // A lambda cannot capture a ref parameter, so the whole model is copied to a local first
        // and then assigned into the slot inside the callback.
        EnemyModel enemyCopy = enemy;
        frameInfo.EditableGameState.ActOnEnemy(shadowEnemyIndex, (ref GameModel game, ref EnemyModel enemy) =>
        {
            enemy = enemyCopy;
            ref CharacterModel shadowCharacterModel = ref enemy.characterModel;
            ref ItemModel shadowItemModel = ref shadowCharacterModel.itemModel;
            ref SubItemModel shadowSubItem = ref shadowItemModel.subItemModel;
            shadowSubItem.objectIndex = shadowObjectIndex;
            shadowSubItem.objectMode = 54;
            shadowSubItem.SetAnimation(animation);
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, true);
            // The copy starts with the ninja's invincibilityTimer, so after Evade has set it to 40
            // each shadow gets 38.
            shadowItemModel.invincibilityTimer -= 2;
            shadowItemModel.killCount = shadowCharacterModel.runTimer = shadowItemModel.position.x;
            shadowCharacterModel.continues = shadowCharacterModel.comboCount = shadowItemModel.position.y;
        });
    }
}
