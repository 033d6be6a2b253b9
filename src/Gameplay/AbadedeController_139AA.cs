using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public partial class AbadedeController_139AA : IEnemyMoveController {
    /// <summary>
    /// Thin wrapper so initialization can call the static Update directly.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        Update(frameInfo, ref enemy, controller);
    }

    /// <summary>
    /// Starts the drop of the boss waiting hidden above the screen once a player is within 64
    /// horizontally (or he is left of the screen): he faces the player, shows again and falls
    /// from rest in mode 52.
    /// </summary>
    public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        ref GameModel game = ref frameInfo.EditableGameState;
        ref ItemModel item = ref enemy.characterModel.itemModel;
        ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
        EnemyController.CheckDistanceData checkDistanceData = new EnemyController.CheckDistanceData();
        bool hasTarget = controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false);
        if (game.cameraPosition.x + (item.position.x >> 16) >= 0 && (!hasTarget || checkDistanceData.distance_d2_d3.x > 64)) {
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
            return;
        }
        subItem.IsFacingRight = checkDistanceData.isTargetToTheRight_d1_0;
        FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
        subItem.ignoreRendering = false;
        subItem.objectMode = 52;
        subItem.SetAnimation(AnimationId.i1E_FallingFromSky);
        item.velocity = IntVector2Model.zero;
    }
}
}
