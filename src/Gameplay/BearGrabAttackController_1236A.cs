using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Holds a grabbed target until modeTimer expires, then starts the attack in object mode 46.
    /// </summary>
    public class BearGrabAttackController_1236A : IEnemyMoveController
    {
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref GameModel game = ref frameInfo.EditableGameState;
		ref CharacterModel enemyChr = ref enemy.characterModel;
		ref ItemModel enemyItem = ref enemyChr.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		// --------------------

		// Check if the enemy has been attacked
		if (controller.CheckBeingHit(frameInfo, ref enemyChr) == true)
		{
			return;
		}

		// --------------------

		// Check if the enemy still marked as grabbing the opponent
		if (enemyItem.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) == false)
		{
			// Grab failed, go back to standing
			BearHeadbuttController_123EE.ReturnToStanding_123BE(ref enemy);
			return;
		}

		// --------------------

		// Check if the target in the back of the enemy is currently grabbed
		bool isOpponentBeingGrabbed = false;
		game.ActOnItem(enemyChr.attackedCharacterId, (ref GameModel _ga, ref ItemModel _ib) =>
		{
			isOpponentBeingGrabbed = _ib.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
		});

		// Check if the grab failed
		if (isOpponentBeingGrabbed == false)
		{
			// Grab failed, go back to standing
			BearHeadbuttController_123EE.ReturnToStanding_123BE(ref enemy);
			return;
		}

		// --------------------

		// Wait until the mode timer runs out
		if (--enemy.modeTimer != 0)
			return;

		// Define the amount of frames enemyItem should be stuck in this place
		int grabSuccessfulAttackDuration = game.difficulty >> 2;
		grabSuccessfulAttackDuration += 2;
		enemy.modeTimer = grabSuccessfulAttackDuration;

		enemySubItem.objectMode = 46;
		enemySubItem.SetAnimation(48);

		// Set SE
		int enemyId = enemySubItem.objectIndex;
		frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "47", AudioEffect.Channel.voice, false), 0);
	}


    }
}
