/*
 * Enemy move state that passes each frame to the controller's InitEnemyByPlayerDistance with the
 * frame info and the enemy.
 */
namespace Sor2NewEra.Gameplay
{
    public class EnemyActivationByPlayerDistance : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
        }
    }
}
