using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeInitHeadBashController_13306 : IEnemyMoveController {
    /// <summary>
    /// Holding the grabbed target: when the grab pose ends the head bashes begin (object mode
    /// 40). A lost grab drops the boss back to standing.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref ItemModel item = ref enemy.characterModel.itemModel;
        if ((item.status1 & ObjectStatus1.b5_IsGrabbing) == 0) {
            AbadedeHeadBashContinuationController_1339C.sub_13382(ref enemy, controller);
            return;
        }
        if (controller.CheckBeingHit(frameInfo, ref enemy.characterModel)) {
            return;
        }
        if (!item.subItemModel.IsAnimationOver()) {
            return;
        }
        enemy.mode = 0;
        item.subItemModel.SetAnimation(56);
        item.subItemModel.objectMode = 40;
    }
}
}
