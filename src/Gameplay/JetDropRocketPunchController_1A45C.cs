
namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Controller with no per-frame behaviour of its own.
	/// </summary>
	public class JetDropRocketPunchController_1A45C : IEnemyMoveController
	{
		/// <summary>
		/// Waits on the ground while the charge animation plays, then takes off in a rocket punch.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
			{
				return;
			}
			enemy.characterModel.itemModel.velocity2 = IntVector2Model.zero;
			if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
			{
				JetStandingController_19CE8.InitRocketPunch(frameInfo, ref enemy);
			}
		}
	}
}
