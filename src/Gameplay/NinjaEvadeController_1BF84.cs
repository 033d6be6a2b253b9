/*
 * Makes this item trail another item, the one named by lastAttackedCharacterId, with its facing
 * copied at once. The item is freed when invincibilityTimer is zero or no item is named.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaEvadeController_1BF84 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel game = ref frameInfo.EditableGameState;

			ref CharacterModel enemyCharacter = ref enemy.characterModel;
			ref ItemModel enemyItem = ref enemyCharacter.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;

			if (enemyItem.invincibilityTimer == 0 || enemyCharacter.lastAttackedCharacterId < 0)
			{
				enemySub.objectMode = 0;
				enemyItem.status1 = default;
				enemySub.ignoreRendering = false;
				return;
			}

			IntVector2Model position = default;
			bool isFacingRight = default;

			void Predicate(ref GameModel game, ref ItemModel item)
			{
				position = item.position;
				isFacingRight = item.subItemModel.IsFacingRight;
			}
			game.ActOnItem(enemyCharacter.lastAttackedCharacterId, Predicate);

			// Runs a three-stage delay line: runTimer, then killCount, then position. For example,
			// a position read on frame n is placed on frame n+2.
			enemyItem.position.x = enemyItem.killCount;
			enemyItem.killCount = enemyCharacter.runTimer;
			enemyCharacter.runTimer = position.x;

			enemyItem.position.y = enemyCharacter.continues;
			enemyCharacter.continues = enemyCharacter.comboCount;
			enemyCharacter.comboCount = position.y;

			enemySub.IsFacingRight = isFacingRight;
		}
	}
}
