using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Move controller for one ninja state; its members live elsewhere.
	/// </summary>
	public class NinjaController_1C004 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			// Sword slash (mode 60): it plays out like the kunai stab (mode 36).
			NinjaController_1BC46.Update(frameInfo, ref enemy, controller);
		}
	}
}
