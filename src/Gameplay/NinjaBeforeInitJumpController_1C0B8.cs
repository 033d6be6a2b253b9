namespace Sor2NewEra.Gameplay
{
	public partial class NinjaBeforeInitJumpController_1C0B8 : IEnemyMoveController
	{
		/// <summary>
		/// Delegates to the shared static Update in the other part of this partial class.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			Update(frameInfo, ref enemy, controller);
		}
	}
}
