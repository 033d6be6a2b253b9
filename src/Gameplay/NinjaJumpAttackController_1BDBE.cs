using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaJumpAttackController_1BDBE : IEnemyMoveController
	{
		/// <summary>
		/// Kick in the air (mode 48): the jump arc goes on with the kick hitting, and he lands in the
		/// landing mode 46.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref CharacterModel enemyCharacter = ref enemy.characterModel;
			ref ItemModel enemyItem = ref enemyCharacter.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;
			if (controller.CheckBeingHit(frameInfo, ref enemyCharacter))
			{
				return;
			}
			enemyItem.velocity2.x = enemyItem.velocity.x;
			enemyItem.velocity3.y += enemyItem.velocity.y;
			enemyItem.velocity.y += 3 << 13;
			controller.CheckHittingEntities_4FB2(frameInfo, ref enemyCharacter, true, false, false);
			if (enemyItem.velocity3.y < 0)
			{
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
