/*
 * Chooses Bongo's first move from the spawn value in enemy.mode, which is read once and then
 * cleared to 0 together with enemySpecific_C0. Mode 1 starts through InitEnemyByPlayerDistance.
 * Modes 2 and 3 shift a hidden Bongo and hand off, in the same frame, to the wait-to-fall or fall
 * controller. Any other value stands and runs one standing update at once.
 */
using UnityEngine;
namespace Sor2NewEra.Gameplay;

public class BongoInitializationController_16BBE : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref var itemModel = ref enemy.characterModel.itemModel;
        ref var subItem = ref itemModel.subItemModel;

        enemy.enemySpecific_C0 = 0;
        
        var localMode = enemy.mode;
        enemy.mode = 0;
        
        switch(localMode) {
            case 1:
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                subItem.objectMode = 36;
                subItem.SetAnimation(4);
                controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
                break;
            case 2:
                // Both velocity3.y and screenPosition.y are shifted by -16777216 and the body is
                // hidden; BongoInitiateFallController_17470 clears ignoreRendering later.
                itemModel.velocity3.y = -16777216;
                subItem.screenPosition.y -= 16777216;
                subItem.ignoreRendering = true;
                subItem.objectMode = 38;
                subItem.SetAnimation(4);
                
                BongoWaitToFallController_1744A.Update(frameInfo, ref enemy, controller);
                break;
            case 3:
                itemModel.velocity3.y = -16777216;
                subItem.screenPosition.y -= 16777216;
                subItem.ignoreRendering = true;
                subItem.objectMode = 40;
                subItem.SetAnimation(4);
                BongoInitiateFallController_17470.Update(frameInfo, ref enemy, controller);
                break;
            default:
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                subItem.objectMode = 2;
                subItem.SetAnimation(AnimationId.i0_Standing);
                // Instance is set by the standing controller's constructor; if none has been built
                // yet, the null-conditional skips this update.
                BongoStandingController_16DD6.Instance?.UpdateMove(frameInfo, ref enemy, controller);
                break;
        }
    }
}
