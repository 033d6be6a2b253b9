namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Controller with no per-frame behaviour of its own.
	/// </summary>
	public class JetRocketKickController_1A376 : IEnemyMoveController
	{
		private static readonly JetRocketPunchController_1A4A8 rocketPunch = new JetRocketPunchController_1A4A8();

		/// <summary>
		/// The kick flies exactly like the rocket punch, only with the kick animation.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			rocketPunch.UpdateMove(frameInfo, ref enemy, controller);
		}
	}
}
