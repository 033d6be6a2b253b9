namespace Sor2NewEra.Gameplay
{
    public partial class Electra_UNUSED_Controller_1622A : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            // Delegates the whole frame to Sub_1622A.
            Sub_1622A(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Unused mode 36: a plain attack, its animation played out through the shared attack.
        /// </summary>
        public static void Sub_1622A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            EnemyAttackController.Update(frameInfo, ref enemy, controller);
        }
    }
}
