using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BearDashController_125AA : IEnemyMoveController
    {
	/// <summary>
	/// Dash state machine. Mode 0 aims, mode 1 waits for the wind-up, and mode 2 moves and hits
	/// until the animation ends.
	/// </summary>
	private static void loc_125B6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		void loc_12638(ref EnemyModel enemy)
		{
			ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
			ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

			enemyItem.velocity2 = IntVector2Model.zero;
			enemy.mode = 0;
			enemySubItem.SetAnimation(AnimationId.i0_Standing);
			enemySubItem.objectMode = 2;
		}

		ref GameModel game = ref frameInfo.EditableGameState;
		ref CharacterModel enemyChr = ref enemy.characterModel;
		ref ItemModel enemyItem = ref enemyChr.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		switch(enemy.mode)
		{
		default:
			break;
		case 0:
			// Retrieve the required data for this function
			EnemyController.CheckDistanceData cdd_125D6 = default;

			// Step: Set the enemy's target
			if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref cdd_125D6, false) == false)
			{
				// No player found. This enemy can't do anything here...
				loc_12638(ref enemy);
				return;
			}

			// Set the velocity, overcome the KnifeGalsia velocity limit
			KnifeGalsiaController.Sub_F618(frameInfo, ref enemy, controller, ref cdd_125D6);
			enemyItem.velocity.x *= 3;
			enemyItem.velocity.y *= 3;
			enemy.mode++;
			break;

		case 1:
			// Check if the first part of the animation is over
			if(enemySubItem.currentAnimationFrameProgress >= 11)
			{
				// Setup enemy accordingly
				enemy.mode++;
				loc_125B6(frameInfo, ref enemy, controller);
				return;
			}
			break;

		case 2:
			// Check if the second part of the animation is over
			if (enemySubItem.IsAnimationOver())
			{
				// Go back to standing
				loc_12638(ref enemy);
				return;
			}

			// Verify if the enemy is geting hit
			if (enemyItem.hitPauseTimer != 0)
			{
				enemyItem.hitPauseTimer--;						// SUB: 12652
				break;
			}

			// Update the enemy's hit bit to the velocity (contact)
			enemyItem.velocity2 = enemyItem.velocity;		// SUB: 12656

			// Check for any hits (LBA)
			controller.CheckHittingEntities_4FB2(frameInfo, ref enemyChr, true, false, false);

			// Handle if we hit any player
			if (enemyItem.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
			{
				// The player got hit, so to avoid the BearDash
				// effect (spinning), we'll reset the velocity
				enemyItem.velocity2 = IntVector2Model.zero;	// SUB: 12688
			}
			break;
		}
    }

	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		loc_125B6(frameInfo, ref enemy, controller);
	}
    }
}
