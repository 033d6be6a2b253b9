/*
 * Holds the ninja's landing move and the shared reset that puts an enemy back into the standing
 * mode.
 */
using UnityEngine;


namespace Sor2NewEra.Gameplay
{
	public class NinjaController_1BDA6 : IEnemyMoveController
	{
		/// <summary>
		/// Landing after a jump: he stands again once the landing animation ends.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
			{
				return;
			}
			if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
			{
				ReturnToStanding_1BBB4(ref enemy);
			}
		}
		/// <summary>
		/// Used by several ninja controllers to end a move: it clears mode and modeTimer, sets the
		/// standing animation and sets object mode 2.
		/// </summary>
		public static void ReturnToStanding_1BBB4(ref EnemyModel enemy)
		{
			ref SubItemModel enemySub = ref enemy.characterModel.itemModel.subItemModel;

			enemy.mode = 0;
			enemy.modeTimer = 0;
			enemySub.SetAnimation(AnimationId.i0_Standing);
			enemySub.objectMode = 2;
		}
	}
}
