namespace Sor2NewEra.Gameplay
{
    public partial class Electra_UNUSED_Controller_1624A : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            // Delegates the whole frame to Sub_1624A.
            Sub_1624A(frameInfo, ref enemy, controller);
        }
    }
}
