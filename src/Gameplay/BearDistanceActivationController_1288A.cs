/*
 * Keeps the bear idle until a player is found within 0x90 (144) horizontally. The bear then enters
 * the standing state (mode 0, object mode 2), vulnerable and no longer executing a move. Update is
 * static so the initialization controller can run the same check at once.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BearDistanceActivationController_1288A : IEnemyMoveController
    {
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		Update(frameInfo, ref enemy, controller);
	}
	public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref GameModel game = ref frameInfo.EditableGameState;
		ref ItemModel chrItem = ref enemy.characterModel.itemModel;
		ref SubItemModel chrItemSub = ref chrItem.subItemModel;

		EnemyController.CheckDistanceData cdd_128CC = default;
		// Having no target at all also keeps the bear waiting.
		if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref cdd_128CC, false) == false ||
			cdd_128CC.distance_d2_d3.x > 0x90)
		{
			return;
		}

		chrItemSub.SetAnimation(AnimationId.i0_Standing);
		chrItemSub.objectMode = 2;
		enemy.mode = 0;
		enemy.modeTimer = 0;
		FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
		FlagUtilities.SetFlag(ref chrItem.status1, ObjectStatus1.b7_Vulnerable, true);
	}


    }
}
