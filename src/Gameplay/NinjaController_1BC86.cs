namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Move controller for one ninja state; its members live elsewhere.
	/// </summary>
	public class NinjaController_1BC86 : IEnemyMoveController
	{
	}
}
