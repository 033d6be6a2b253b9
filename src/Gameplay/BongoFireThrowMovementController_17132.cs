/*
 * Runs one frame of Bongo's fire throw. The frame stops early on a hit or grab, counts
 * enemy.modeTimer down, and may launch one hidden flame sub item from the chain that
 * PrepareFireBreath_16FF8 builds. It then moves the body and applies its hits. The chain starts at
 * characterModel.lastAttackedCharacterId and is walked through referencedObjectId, and
 * enemy.distance is reused here as the launch-cadence counter. The move ends in standing when the
 * timer runs out or when the body meets a horizontal world boundary.
 */
using UnityEngine;
namespace Sor2NewEra.Gameplay;

public class BongoFireThrowMovementController_17132 : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var gameState = ref frameInfo.EditableGameState;
        ref var characterModel = ref enemy.characterModel;
        ref var itemModel = ref characterModel.itemModel;

        if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel)) {
            return;
        }
        
        // The timer is decremented before the test, so a modeTimer of N gives N+1 more throwing
        // frames before Bongo returns to standing.
        if (--enemy.modeTimer < 0) {
            ReturnToStanding_17144(ref enemy);
            return;
        }

        sub_17190(frameInfo, ref enemy, controller);
        
        itemModel.velocity2 = itemModel.velocity;
        controller.UpdatePositionAndCheckWorldCollisions(ref gameState, ref characterModel, out var hasHitHorizontalWorldBoundaries, out var hasHitVerticalWorldBoundaries);
        if (hasHitHorizontalWorldBoundaries) {
            ReturnToStanding_17144(ref enemy);
            return;
        }
        
        // CheckHittingEntities_4FB2 only runs once modeTimer is below 108, so the first frames
        // after the timer is set launch flames without the body's own hit check.
        if (enemy.modeTimer < 108) {
            controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, false, false);
        }
    }

    private void ReturnToStanding_17144(ref EnemyModel enemy) {
        ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
        subItemModel.SetAnimation(AnimationId.i0_Standing);
        subItemModel.objectMode = 2;
        enemy.mode = 0;
        enemy.modeTimer = 0;
    }
    
    private void sub_17190(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        int objectIndex = 0;
        bool isObjectFacingRight = false;
        bool isItemInvisible = false;
        int d4 = 0;
        int d5 = 0;
        IntVector2Model position = default;
        int d0 = 0;
        int d1 = 0;
        // enemy.distance works as a frame counter here: after a launch it is set to 6, so the next
        // six calls only count down, and a flame leaves on every seventh call.
        if (enemy.distance != 0) {
            enemy.distance--;
            return;
        }

        ref var gameState = ref frameInfo.EditableGameState;
        ref var characterModel = ref enemy.characterModel;
        ref var itemModel = ref characterModel.itemModel;
        ref var subItemModel = ref itemModel.subItemModel;
        enemy.distance = 6;
        // The chain head is the item slot that PrepareFireBreath_16FF8 stores here. Its sub item
        // links through six hidden sub items, and the last link is -1.
        objectIndex = characterModel.lastAttackedCharacterId;
        position = itemModel.position;
        
        var velocity = itemModel.velocity;
        isObjectFacingRight = subItemModel.IsFacingRight;
        isItemInvisible = false;

        // Each pass steps to the next link before testing, so the head itself is never launched.
        // The walk stops at the first sub item that is still hidden, and it returns without a
        // launch once it reaches -1, which means all six flames are out.
        do {
            gameState.ActOnSubItem(objectIndex, (ref GameModel game, ref SubItemModel subItem) => {
                objectIndex = subItem.referencedObjectId;
            });

            if (objectIndex < 0) {
                return;
            }
            
            gameState.ActOnSubItem(objectIndex, (ref GameModel game, ref SubItemModel subItem) => {
                isItemInvisible = subItem.ignoreRendering;
            });
            
        } while (!isItemInvisible);
        
        // d0 is the horizontal spawn offset and d1 the vertical one, four times as large. d5
        // starts as the extra horizontal speed given to the flame.
        d0 = -1048576;
        d1 = -1048576 * 4;
        d5 = 131072;
        d4 = velocity.x;
        
        // The extra speed takes the sign of Bongo's velocity. For velocity.x = -65536, d4 = -65536
        // - 131072 = -196608, while velocity.x = 0 gives +131072.
        if (d4 < 0) {
            d5 = -d5;
        }

        d4 += d5;
            
        d5 = velocity.y;

        // The horizontal offset is positive when Bongo faces right and negative otherwise.
        if (isObjectFacingRight) {
            d0 = -d0;
        }
        
        // Setting currentAnimationId to -1 before SetAnimation(26) restarts the flame's animation.
        // Clearing ignoreRendering shows it and also keeps the walk above from picking it again.
        // It starts at Bongo's position plus the offsets.
        gameState.ActOnSubItem(objectIndex, (ref GameModel game, ref SubItemModel subItem) => {
            subItem.currentAnimationId = -1;
            subItem.currentAnimationFrameProgress = 0;
            subItem.ignoreRendering = false;
            subItem.customVelocity_DecBuffer_0_4.x = d4;
            subItem.customVelocity_DecBuffer_0_4.y = d5;

            subItem.screenPosition = position;
            subItem.screenPosition.x += d0;
            subItem.screenPosition.y += d1;
            
            subItem.SetAnimation(26);
            subItem.customZOrder = position.y - 1;
        });
        
        // The sound is keyed to the launched flame's index, not to Bongo's.
        frameInfo.Schedule(new IUpdateFrameControllableInfo.EffectCreator(() => {
            return new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE28", AudioEffect.Channel.sfx, false);
        }), 0);
    }
}
