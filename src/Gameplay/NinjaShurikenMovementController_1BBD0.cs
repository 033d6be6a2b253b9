/*
 * Flies a thrown shuriken. A hit frees it at once. If its flight count runs out, it goes to mode
 * 38. If it reaches the ground or its position is invalidated, it goes to mode 40 with a blink
 * countdown of 20.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaShurikenMovementController_1BBD0 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			GameController ctrl = frameInfo.Controller;
			ref GameModel game = ref frameInfo.EditableGameState;

			ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;

			// Cleared first so a nonzero value afterwards can only come from this frame's
			// projectile hit.
			enemyItem.hitPauseTimer = 0;

			ctrl.CheckProjectileHit_4B92(frameInfo, ref enemyItem);
			if (enemyItem.hitPauseTimer != 0)
			{
				enemySub.objectMode = 0;
				enemyItem.status1 = default;
				enemySub.ignoreRendering = false;
				return;
			}

			enemyItem.velocity2.x = enemyItem.velocity.x;
			// No gravity is added here, so the vertical speed stays at whatever the thrower set.
			enemyItem.velocity3.y += enemyItem.velocity.y;

			if (enemyItem.velocity3.y < 0)
			{
				// custom_52 counts only airborne frames. With the 60 set by the thrower, the
				// flight ends on the 60th frame.
				if (--enemyItem.custom_52 == 0)
				{
					enemyItem.velocity2 = IntVector2Model.zero;
					enemyItem.velocity3.y = 0;

					enemySub.objectMode = 38;
					enemySub.SetAnimation(AnimationId.i34_NinjaShurikenDisappearing);

					return;
				}

				EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref game, ref enemyItem, out _, out bool positionWasInvalidated, attackedCharacterId: -1);
				if (!positionWasInvalidated)
				{
					return;
				}
			}

			enemySub.objectMode = 40;
			enemySub.SetAnimation(AnimationId.i34_NinjaShurikenDisappearing);

			// The shuriken is made invulnerable so it can no longer be hit while it disappears.
			FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, false);
			enemyItem.grabComboCount = 20;
		}
	}
}
