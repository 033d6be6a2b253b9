/*
 * Moves the ninja through the jump arc. If a player comes close while he is in the air, he
 * switches to the kick; otherwise he lands in mode 46.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaJumpController_1BD34 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel game = ref frameInfo.EditableGameState;

			ref CharacterModel enemyCharacter = ref enemy.characterModel;
			ref ItemModel enemyItem = ref enemyCharacter.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;

			if (controller.CheckBeingHit(frameInfo, ref enemyCharacter))
			{
				return;
			}

			// velocity2.x is the per-frame horizontal step. The height builds up in velocity3.y.
			enemyItem.velocity2.x = enemyItem.velocity.x;
			enemyItem.velocity3.y += enemyItem.velocity.y;
			// Gravity is 3 << 13, or 0.375 px per frame. A -7 px launch therefore stops rising
			// after about 19 frames.
			enemyItem.velocity.y += 3 << 13;

			// A negative height means the ninja is still airborne.
			if (enemyItem.velocity3.y < 0)
			{
				EnemyController.CheckDistanceData checkDistanceData = default;
				// The kick starts only within 7 vertically and 80 horizontally of a player.
				if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData)
					|| checkDistanceData.distance_d2_d3.y > 7
					|| checkDistanceData.distance_d2_d3.x > 80)
				{
					return;
				}

				enemySub.SetAnimation(62);
				enemySub.objectMode = 48;
				return;
			}

			enemyItem.velocity3.y = 0;
			enemyItem.velocity2.x = 0;
			enemyItem.velocity = IntVector2Model.zero;

			enemySub.objectMode = 46;
			enemySub.SetAnimation(AnimationId.i6_NinjaFalling);
		}
	}
}
