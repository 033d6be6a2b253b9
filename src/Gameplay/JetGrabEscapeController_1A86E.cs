namespace Sor2NewEra.Gameplay
{
	public class JetGrabEscapeController_1A86E : IEnemyMoveController
	{
	}
}
