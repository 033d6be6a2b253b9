/*
 * Blinks a shuriken away and then frees its slot. grabComboCount serves as the countdown, so 20
 * frees on the 21st call.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaShurikenDisappearController_1BCB6 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel game = ref frameInfo.EditableGameState;

			ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;

			enemySub.SetAnimation(AnimationId.i34_NinjaShurikenDisappearing);
			if (--enemyItem.grabComboCount < 0)
			{
				enemySub.objectMode = 0;
				enemyItem.status1 = default;
				enemySub.ignoreRendering = false;
				return;
			}

			// Visibility flips only on odd global frames, so the shuriken blinks every other
			// frame.
			if ((game.globalTimer & 1) != 0)
			{
				enemySub.ignoreRendering = !enemySub.ignoreRendering;
			}
		}
	}
}
