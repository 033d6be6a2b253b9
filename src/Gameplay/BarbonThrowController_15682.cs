/*
 * Runs a grab-and-throw move one frame at a time. UpdateMove holds animation 48 and counts
 * modeTimer down. Only when the timer reaches zero does it confirm that the grab still holds on
 * both sides, and then it hands the target into a throw. CancelGrab_15700 and
 * ReturnToStanding_15712 form the shared exit path, and BarbonTornJacket_154A8 also uses
 * ReturnToStanding_15712 to release the boss.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BarbonThrowController_15682 : IEnemyMoveController
    {
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref GameModel game = ref frameInfo.EditableGameState;
		ref CharacterModel character = ref enemy.characterModel;
		ref ItemModel enemyItem = ref character.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		enemySubItem.SetAnimation(48);
		ref int modeTimer = ref enemy.modeTimer;
		// The timer is decremented before the test, so a modeTimer of 3 makes the grab check run
		// on the third call. Until then the method only sets the animation.
		int modeTimerNew = modeTimer - 1;
		modeTimer = modeTimerNew;
		if (modeTimerNew != 0)
		{
			return;
		}

		// Check if the grab attack succeeded and what happened
		bool wasGrabbingOrGrabbed = enemyItem.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
		// Both grab flags are cleared as they are read, so the enemy's IsGrabbing and the target's
		// IsBeingGrabbed are used up here whether or not the throw goes ahead.
		FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b5_IsGrabbing, false);

		if (wasGrabbingOrGrabbed == false)
		{
			CancelGrab_15700(frameInfo, ref enemy, controller);
			return;
		}

		// The same local is reused to carry the target's IsBeingGrabbed state out of the lambda.
		game.ActOnItem(character.attackedCharacterId, (ref GameModel _ga,ref ItemModel _ib) =>
		{
			wasGrabbingOrGrabbed = _ib.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
			FlagUtilities.SetFlag(ref _ib.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
		});

		if (wasGrabbingOrGrabbed == false)
		{
			CancelGrab_15700(frameInfo, ref enemy, controller);
			return;
		}

		FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, true);
		FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, false);

		// Actually initiate the throw
		int objectIndex = enemySubItem.objectIndex;
		// objectIndex is copied to a local before the lambda, whose own game and character
		// parameters shadow the outer refs. The target is made invulnerable and flagged to start
		// the throw, and with hasImprovements it also records this enemy as its attacker.
		game.ActOnCharacter(character.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
		{
			ref ItemModel characterItem = ref character.itemModel;
			FlagUtilities.SetFlag(ref characterItem.status1, ObjectStatus1.b7_Vulnerable, false);
			FlagUtilities.SetFlag(ref characterItem.status5, ObjectStatus5.b7_InitiateThrow, true);
			if (GameSessionConfiguration.data.hasImprovements)
				character.attackerCharacterId = objectIndex;
		});

		enemySubItem.objectMode = 32;
		frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "51", AudioEffect.Channel.voice, false), 0);
	}


	public static /*Sub_15700*/ void CancelGrab_15700(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		// Only this enemy's flags are reset here; the target item is not touched.
		ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
		FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, true);
		FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
		FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b5_IsGrabbing, false);
		ReturnToStanding_15712(frameInfo, ref enemy, controller);
	}

	public static /*ReturnToStanding_15712*/void ReturnToStanding_15712(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
		enemy.mode = 0;
		enemy.modeTimer = 0;
		subItem.SetAnimation(AnimationId.i0_Standing);
		subItem.objectMode = 2;
	}

    }
}
