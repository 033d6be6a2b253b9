using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// The run-in that opens the bear's punch combo.
    /// </summary>
    public class BearRunController_1255C
    {
	/// <summary>
	/// Mode 0 of the punch: the bear runs at 3 px per frame toward the target until it is within
	/// 40 across, then starts the punch in mode 1. A target out of line (over 7 deep) or gone
	/// ends the run in standing.
	/// </summary>
	public static void loc_1256C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref GameModel game = ref frameInfo.EditableGameState;
		ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		EnemyController.CheckDistanceData data = default;
		if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false) == false || data.distance_d2_d3.y > 7)
		{
			enemyItem.velocity2 = IntVector2Model.zero;
			EnemyController.ReturnToStanding(ref enemy);
			return;
		}

		enemySubItem.IsFacingRight = data.isTargetToTheRight_d1_0;
		if (data.distance_d2_d3.x > 40)
		{
			enemyItem.velocity2.x = enemySubItem.IsFacingRight ? 0x30000 : -0x30000;
			return;
		}

		enemyItem.velocity2 = IntVector2Model.zero;
		enemy.mode = 1;
		enemySubItem.SetAnimation(AnimationId.i3A_NormalPunch);
	}
    }
}
