
namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Controller with no per-frame behaviour of its own.
	/// </summary>
	public class JetController_1A77E : IEnemyMoveController
	{
		/// <summary>
		/// Only the shared hover runs; he goes back to standing when the animation ends.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
			{
				return;
			}
			Hover_1A060(frameInfo, ref enemy, controller);
			if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
			{
				JetController_1A3FE.ReturnToStanding_1A2F8(ref enemy);
			}
		}

		/// <summary>
		/// Jet's jetpack hover: enemySpecific_C0 is his climb speed, added to the height every
		/// frame. It is pulled by 1/16 px per frame toward the hover height of 32 px (-2097152)
		/// and kept within 1 px per frame, so he rises from the ground and then bobs around it.
		/// </summary>
		public static void Hover_1A060(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref ItemModel itemModel = ref enemy.characterModel.itemModel;
			itemModel.velocity3.y += enemy.enemySpecific_C0;
			if (itemModel.velocity3.y < -2097152)
			{
				enemy.enemySpecific_C0 += 4096;
			}
			else
			{
				enemy.enemySpecific_C0 -= 4096;
			}
			if (enemy.enemySpecific_C0 > 65536)
			{
				enemy.enemySpecific_C0 = 65536;
			}
			else if (enemy.enemySpecific_C0 < -65536)
			{
				enemy.enemySpecific_C0 = -65536;
			}
		}
	}
}
