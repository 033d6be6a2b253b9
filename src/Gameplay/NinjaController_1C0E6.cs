using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Move controller for one ninja state; its members live elsewhere.
	/// </summary>
	public class NinjaController_1C0E6 : IEnemyMoveController
	{
		/// <summary>
		/// Drawing the picked-up weapon: once the animation ends he stands, now armed.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
			{
				return;
			}
			if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
			{
				NinjaController_1BDA6.ReturnToStanding_1BBB4(ref enemy);
			}
		}
	}
}
