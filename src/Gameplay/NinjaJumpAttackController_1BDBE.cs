using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaJumpAttackController_1BDBE : IEnemyMoveController
	{
	}
}
