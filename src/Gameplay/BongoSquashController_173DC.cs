/*
 * Plays the squash move once it is running. Being hit ends the frame early, and hits are applied
 * every frame until the animation ends. At the end, a found player at the right range gets
 * animation 58 with objectMode 28; otherwise Bongo stands through the jump kick's
 * ReturnToNormal_173C0.
 */
using UnityEngine;
namespace Sor2NewEra.Gameplay;
 
public partial class BongoSquashController_173DC : IEnemyMoveController {
    public static void OnLading_1740E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var gameState = ref frameInfo.EditableGameState;
        ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
        
        EnemyController.CheckDistanceData data = default;
        
        // Missing player condition
        if (!controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false) || data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 70 || data.distance_d2_d3.x <= 16) {
            BongoJumpKickController_172EA.ReturnToNormal_173C0(frameInfo, ref enemy, controller);
            return;
        }
        
        // mode and modeTimer are reset to 0, as ReturnToNormal_173C0 does, so a later standing
        // update begins with an expired idle timer.
        subItemModel.SetAnimation(58);
        subItemModel.objectMode = 28;
        enemy.mode = 0;
        enemy.modeTimer = 0;
    }

    /// <summary>
    /// The squash jump: it hits until it lands, then OnLading_1740E picks the follow-up.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var characterModel = ref enemy.characterModel;
        if (controller.CheckBeingHit(frameInfo, ref characterModel)) {
            return;
        }
        if (characterModel.itemModel.subItemModel.IsAnimationOver()) {
            OnLading_1740E(frameInfo, ref enemy, controller);
            return;
        }
        controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, false, false);
    }
}
