/*
 * Wakes the boss from his waiting pose once CheckDistanceToPlayers succeeds and the horizontal
 * distance is 144 or less. He then stands in object mode 2 with mode and timer at 0, the
 * enemy-move flag cleared and vulnerability restored. Initialization's mode 1 calls this on the
 * first frame.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeDistanceActivationController_138C0 : IEnemyMoveController {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        Update(frameInfo, ref enemy, controller);
    }
    public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref CharacterModel character = ref enemy.characterModel;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel componentData = ref enemy.characterModel.itemModel.subItemModel;
        EnemyController.CheckDistanceData checkDistanceData = new EnemyController.CheckDistanceData();
        // For example, a distance of 145 keeps him waiting another frame, while 144 wakes him. A
        // failed distance check also keeps him waiting.
        if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false) || (checkDistanceData.distance_d2_d3.x > 144)) {
            return;
        }
        componentData.SetAnimation(AnimationId.i0_Standing);
        componentData.objectMode = 2;
        enemy.mode = 0;
        enemy.modeTimer = 0;
        FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
    }
}
}
