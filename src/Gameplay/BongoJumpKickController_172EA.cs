/*
 * Drives Bongo's jump kick frame by frame and shares ReturnToNormal_173C0 with the squash
 * controller. Being hit ends the frame early. The exact frame jumpFinalFrame tests for a switch to
 * animation 48 with objectMode 26, and every other frame runs loc_17320, which applies hits in the
 * airborne window and stands Bongo up when the animation ends.
 */
using UnityEngine;
namespace Sor2NewEra.Gameplay;
 
public partial class BongoJumpKickController_172EA : IEnemyMoveController {
    /// <summary>
    /// The hit window runs from jumpInitialFrame up to, but not including, jumpFinalFrame;
    /// jumpFinalFrame is also the frame that tests for the switch.
    /// </summary>
    public const int jumpInitialFrame = 9;
    public const int jumpFinalFrame = 109;
    
    /// <summary>
    /// mode and modeTimer go to 0, so the first standing update decrements the timer to -1 in
    /// StayIdle_16E72_0 and goes straight to CheckArea_16F58.
    /// </summary>
    public static void ReturnToNormal_173C0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
        subItemModel.SetAnimation(AnimationId.i0_Standing);
        subItemModel.objectMode = 2;
        enemy.mode = 0;
        enemy.modeTimer = 0;
    }

    private static void CheckSquash_17388(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var gameState = ref frameInfo.EditableGameState;
        ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
        // objectMode 26 shows the switch has already been made, so reaching jumpFinalFrame again
        // runs only an ordinary kick frame.
        if (subItemModel.objectMode == 26) {
            loc_17320(frameInfo, ref enemy, controller);
            return;
        }
        
        EnemyController.CheckDistanceData data = default;
        
        // Missing player condition
        if (!controller.CheckDistanceToPlayers(ref gameState, ref enemy, ref data, false) || data.distance_d2_d3.y > 7 || data.distance_d2_d3.x > 110) {
            loc_17320(frameInfo, ref enemy, controller);
            return;
        }

        subItemModel.SetAnimation(48);
        subItemModel.objectMode = 26;
    }

    /// <summary>
    /// The jump kick: on the landing frame (jumpFinalFrame) a player close in front turns it
    /// into the squash; otherwise the kick goes on.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        if (controller.CheckBeingHit(frameInfo, ref enemy.characterModel)) {
            return;
        }
        // When there is no switch, this frame still reaches loc_17320 through CheckSquash_17388,
        // but 109 is outside its hit window, so no hit is applied.
        if (enemy.characterModel.itemModel.subItemModel.currentAnimationFrameProgress == jumpFinalFrame) {
            CheckSquash_17388(frameInfo, ref enemy, controller);
            return;
        }
        loc_17320(frameInfo, ref enemy, controller);
    }

    /// <summary>
    /// One frame of the kick: it hits while airborne, between jumpInitialFrame and
    /// jumpFinalFrame, and Bongo stands when the animation ends.
    /// </summary>
    public static void loc_17320(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var characterModel = ref enemy.characterModel;
        ref var subItemModel = ref characterModel.itemModel.subItemModel;
        if (subItemModel.IsAnimationOver()) {
            ReturnToNormal_173C0(frameInfo, ref enemy, controller);
            return;
        }
        int progress = subItemModel.currentAnimationFrameProgress;
        if (progress >= jumpInitialFrame && progress < jumpFinalFrame) {
            controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, false, false);
        }
    }
}
