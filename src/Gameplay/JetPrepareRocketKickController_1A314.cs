using Belroto.Src.GameLogic.Sor2.AudioBridge;
using BrataDex.Core.AudioBridge.Data;
using BrataDex.SorGame.Src.GameLogic.Sor2.Project.Audio.Data;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Controller with no per-frame behaviour of its own.
	/// </summary>
	public class JetPrepareRocketKickController_1A314 : IEnemyMoveController
	{
	}
}
