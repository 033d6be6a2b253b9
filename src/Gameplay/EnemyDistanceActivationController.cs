/*
 * Each frame, only forwards this enemy to the controller's InitEnemyByPlayerDistance.
 */
namespace Sor2NewEra.Gameplay
{
    public class EnemyDistanceActivationController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
			controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
        }
    }
}
