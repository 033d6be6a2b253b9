/*
 * Resolves a grab into a throw once modeTimer runs out. If both the ninja's grabbing flag and the
 * target's being-grabbed flag were set, both flags are cleared. It then marks the move as running,
 * makes both sides invulnerable, flags the target to be thrown, and switches to object mode 30
 * with voice "16". Otherwise the ninja returns to standing.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaInitThrowController_1BA28 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			GameController ctrl = frameInfo.Controller;
			ref GameModel game = ref frameInfo.EditableGameState;

			ref CharacterModel enemyCharacter = ref enemy.characterModel;
			ref ItemModel enemyItem = ref enemyCharacter.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;

			enemySub.SetAnimation(AnimationId.i48_NinjaInitPunch);

			// Prefix decrement: a timer entering at 3 resolves on the third call.
			if (--enemy.modeTimer != 0)
			{
				return;
			}

			bool wasGrabbing = enemyItem.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
			void GrabbedPredicate(ref GameModel game, ref ItemModel item)
			{
				wasGrabbing = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
				FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
			}
			// The grabbing flag is cleared before either check, so it is cleared on both paths.
			enemyItem.status1 &= ~ObjectStatus1.b5_IsGrabbing;
			if (!wasGrabbing)
			{
				NinjaInitThrowController_1BA28.ReturnToStanding_1BAA6(ref enemy);
				return;
			}
			// wasGrabbing is overwritten here by the target's being-grabbed flag.
			game.ActOnItem(enemyCharacter.attackedCharacterId, GrabbedPredicate);

			if (!wasGrabbing)
			{
				NinjaInitThrowController_1BA28.ReturnToStanding_1BAA6(ref enemy);
				return;
			}
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, true);
			enemyItem.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
			int objectIndex = enemySub.objectIndex;

			void HitPredicate(ref GameModel game, ref CharacterModel character)
			{
				ref ItemModel item = ref character.itemModel;

				FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
				item.status5.SetFlag(ObjectStatus5.b7_InitiateThrow);

				if (GameSessionConfiguration.data.hasImprovements)
				{
					// With improvements on, the target records this ninja as its attacker.
					character.attackerCharacterId = objectIndex;
				}
			}
			game.ActOnCharacter(enemyCharacter.attackedCharacterId, HitPredicate);

			enemySub.objectMode = 30;
			frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "16", AudioEffect.Channel.voice), delay: 0);
		}

		/// <summary>
		/// Unlike ReturnToStanding_1BBB4, this also restores vulnerability and clears both grab
		/// flags.
		/// </summary>
		public static void ReturnToStanding_1BAA6(ref EnemyModel enemy)
		{
			ref ItemModel item = ref enemy.characterModel.itemModel;

			item.status1.SetFlag(ObjectStatus1.b7_Vulnerable);
			item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
			item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
			enemy.mode = 0;
			enemy.modeTimer = 0;

			item.subItemModel.SetAnimation(AnimationId.i0_Standing);
			item.subItemModel.objectMode = 2;
		}
	}
}
