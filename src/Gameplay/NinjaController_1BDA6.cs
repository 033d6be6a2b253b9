using UnityEngine;


namespace Sor2NewEra.Gameplay
{
	public class NinjaController_1BDA6 : IEnemyMoveController
	{
		/// <summary>
		/// Resets mode and timer and puts the ninja back in object mode 2 standing, used after a
		/// shuriken throw ends.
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
