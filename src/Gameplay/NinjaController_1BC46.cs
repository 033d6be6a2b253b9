using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Move controller for one ninja state; its members live elsewhere.
	/// </summary>
	public class NinjaController_1BC46 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			Update(frameInfo, ref enemy, controller);
		}

		/// <summary>
		/// Shared with the sword slash of NinjaController_1C004.
		/// </summary>
		public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			if (controller.CheckBeingHit(frameInfo, ref character))
			{
				return;
			}
			if (item.hitPauseTimer != 0)
			{
				item.hitPauseTimer--;
				return;
			}
			// Kunai stab (mode 36): it hits while the animation plays, then the ninja stands again.
			item.velocity2 = IntVector2Model.zero;
			controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
			if (item.subItemModel.IsAnimationOver())
			{
				NinjaController_1BDA6.ReturnToStanding_1BBB4(ref enemy);
			}
		}
	}
}
