/*
 * Starts Bongo's drop: it turns toward the target from a non-full player check, clears the
 * executing-move flag, shows the body, sets animation 48 and objectMode 42, zeroes velocity and
 * schedules "SE29" on Bongo's own index. UpdateMove and the static Update do the same work, so
 * other controllers can call Update directly.
 */
using UnityEngine;
namespace Sor2NewEra.Gameplay;

public class BongoInitiateFallController_17470 : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        Update(frameInfo, ref enemy, controller);
    }

    public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var gameState = ref frameInfo.EditableGameState;
        ref var characterModel = ref enemy.characterModel;
        ref var itemModel = ref characterModel.itemModel;
        ref var subItemModel = ref itemModel.subItemModel;
        
        EnemyController.CheckDistanceData data = default;
        // The boolean result is ignored, so facing always follows data.isTargetToTheRight_d1_0 as
        // it stands after the call.
        controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false);
        subItemModel.IsFacingRight = data.isTargetToTheRight_d1_0;
        
        FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
        subItemModel.ignoreRendering = false;
        subItemModel.SetAnimation(48);
        subItemModel.objectMode = 42;
        itemModel.velocity = IntVector2Model.zero;
        var enemyId = itemModel.subItemModel.objectIndex;
        frameInfo.Schedule(new IUpdateFrameControllableInfo.EffectCreator(() => {
            return new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE29", AudioEffect.Channel.sfx, false);
        }), 0);
    }
}
