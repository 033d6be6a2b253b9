namespace Sor2NewEra.Gameplay
{
	public partial class JetController_1A8CC : IEnemyMoveController
	{
		/// <summary>
		/// Hands the frame to the static Update so other code can call it directly.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			JetController_1A8CC.Update(frameInfo, ref enemy, controller);
		}
	}
}
