using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Headbutt while holding the target, finishing with a throw in object mode 30.
    /// </summary>
    public class BearHeadbuttController_123EE : IEnemyMoveController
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

		// Avoid head-towards (enemy went to floor after being succesfully grabbed)
		if (enemyItem.hitPauseTimer != 0)
		{
			enemyItem.hitPauseTimer--;			// 1240C
			return;
		}

		// --------------------

		// Check if any character has been grabbed
		if (enemyChr.attackedCharacterId == -1)
		{
			// Failed the grabbing, go back to standing
			ReturnToStanding_123BE(ref enemy);
			return;
		}

		// --------------------

		// Check if the character is being grabbed
		bool isAttackedGrabbed = false;
		game.ActOnItem(enemyChr.attackedCharacterId, (ref GameModel _ga, ref ItemModel _ib) =>
		{
			isAttackedGrabbed = _ib.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
		});


		// Check if we're not grabbing a player
		if (isAttackedGrabbed == false)
		{
			// Return to standing
			ReturnToStanding_123BE(ref enemy);
			return;
		}

		// --------------------

		// Check if we're done with the animation
		if (enemySubItem.IsAnimationOver() == false)
		{
			// Check for any hits
			controller.CheckHittingEntities_4FB2(frameInfo, ref enemyChr, true, false, false);	// SUB: 124BA
			return;																				// SUB: 124C4
		}

		// Check if we can finalize the grab now
		if (--enemy.modeTimer != 0)
		{
			// Not yet. Play the sound and wait
			int l1 = enemySubItem.objectIndex;
			frameInfo.Schedule(() => new AudioEffect(l1, ContentPacks.OriginalPackHash, "47", AudioEffect.Channel.voice, false), 0);
			return;
		}

		// --------------------

		// Enemy finalized the grab, so now we have
		// to throw the player away, initiating the animation
		if (enemyChr.attackedCharacterId != -1)
		{
			game.ActOnItem(enemyChr.attackedCharacterId, (ref GameModel _ga, ref ItemModel _ib) =>
			{
				FlagUtilities.SetFlag(ref _ib.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
			});
		}

		// --------------------

		// Restore enemy's mode
		ReturnToStanding_123BE(ref enemy);

		// Start throwing player
		enemySubItem.objectMode = 30;
		enemySubItem.SetAnimation(56);
    }

	/// <summary>
	/// Clears both grab flags, the mode and timer, and both enemy-specific counters, then returns
	/// to idle standing.
	/// </summary>
	public static /*Sub_123BE*/void ReturnToStanding_123BE(ref EnemyModel enemy)
	{
		ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
		FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b5_IsGrabbing, false);
		enemy.mode = 0;
		enemy.modeTimer = 0;
		enemy.enemySpecific_C3 = 0;
		enemy.enemySpecific_C4 = 0;
		enemySubItem.SetAnimation(AnimationId.i0_Standing);
		enemySubItem.objectMode = 2;
	}


    }
}
