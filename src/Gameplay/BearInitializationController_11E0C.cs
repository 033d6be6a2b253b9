/*
 * Picks a bear's start behaviour from the mode set before its first update, then runs the matching
 * controller in the same frame.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BearInitializationController_11E0C : IEnemyMoveController
    {
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		int enemyMode = enemy.mode;
		// Mode is reset before the dispatch so each follow-on controller starts from mode 0. Mode
		// 1 enters boss mode invulnerable, mode 2 starts hidden above the screen, and any other
		// value stands at once.
		enemy.mode = 0;
		switch (enemyMode)
		{
		case 1:
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, true);
			FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, false);
			enemySubItem.objectMode = 38;
			enemySubItem.SetAnimation(AnimationId.i0_Standing);
			BearDistanceActivationController_1288A.Update(frameInfo, ref enemy, controller);
			break;
		default:
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
			enemySubItem.objectMode = 2;
			enemySubItem.SetAnimation(AnimationId.i0_Standing);
			BearStandingController_1201A.Instance?.UpdateMove(frameInfo, ref enemy, controller);
			break;
		case 2:
            // 0x1000000 is 256 pixels in 16.16. It is applied to both the vertical velocity and
            // the screen position before the fall controller waits, using its default fall mode
            // 42.
            enemyItem.velocity3.y = -0x1000000;
            enemySubItem.screenPosition.y -= 0x1000000;
            enemySubItem.ignoreRendering = true;
			enemySubItem.objectMode = 40;
			enemySubItem.SetAnimation(AnimationId.i0_Standing);
			BearInitializeFallController_128BE.Update(frameInfo, ref enemy, controller);
			break;
		}
    }


    }
}
