using Belroto.Src.BridgeLogic.AudioBridge;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Controller with no per-frame behaviour of its own.
	/// </summary>
	public class JetController_1A77E : IEnemyMoveController
	{
	}
}
