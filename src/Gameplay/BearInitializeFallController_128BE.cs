using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class BearInitializeFallController_128BE : IEnemyMoveController
    {
	/// <summary>
	/// Forwards to the static Update so other controllers can run the same fall step directly.
	/// </summary>
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		Update(frameInfo, ref enemy, controller);
	}


    }
}
