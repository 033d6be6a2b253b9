namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Controller with no per-frame behaviour of its own.
	/// </summary>
	public class JetRocketKickController_1A376 : IEnemyMoveController
	{
	}
}
