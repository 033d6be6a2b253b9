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

        /// <summary>
        /// Unused mode 38: Electra waits dormant until a player comes near, then stands.
        /// </summary>
        public static void Sub_1624A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
        }
    }
}
