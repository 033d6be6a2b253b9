using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Recovery for the bear after it has been grabbed from behind. enemySpecific_C3 counts
    /// grounded frames.
    /// </summary>
    public class BearBeingBackGrabbedController_12560 : IEnemyMoveController
    {
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref GameModel game = ref frameInfo.EditableGameState;
		ref CharacterModel character = ref enemy.characterModel;
		ref SubItemModel enemySubItem = ref character.itemModel.subItemModel;

		// Update attacker
		EnemyBeingBackGrabbedController.Update(frameInfo, ref enemy, controller);

		// Check if the enemy is still taking damage,
		// and set a variable to represent this
		bool isEnemyInTheAir = false;																// SUB: 12568
		bool isEnemyInvincible = false;																// SUB: 12586
		game.ActOnItem(character.attackerCharacterId, (ref GameModel _ga, ref ItemModel _ib) =>
		{
			isEnemyInTheAir = _ib.velocity3.y != 0;													// SUB: 12570
			isEnemyInvincible = _ib.invincibilityTimer != 0;										// SUB: 1257C
		});

		// Any vertical velocity on the attacker resets the counter, so the 18 frames must all be
		// spent on the ground.
		if (isEnemyInTheAir == true)																// SUB: 125A2
		{
			// Enemy is still in the air, ignore the timer
			enemy.enemySpecific_C3 = 0;
			return;																					// SUB: 12654
		}

		// Enemy has reached the floor
		enemy.enemySpecific_C3++;

		// Backflip animation lasts 18f
		if (enemy.enemySpecific_C3 < 18)
			return;

		// Backflip animation ended
		if (isEnemyInvincible == true)
		{
			// Enemy is invincible right now, so we'll wait for it to get hittable
			enemy.enemySpecific_C3--;
			return;
		}

		// Enemy is getting hittable now
		enemy.enemySpecific_C3 = 0;
		enemy.mode = 0;
		enemy.modeTimer = 0;
		// Object mode 44 with animation 60 starts the bear's follow-up move.
		enemySubItem.objectMode = 44;
		enemySubItem.SetAnimation(60);
    }


    }
}
