namespace Sor2NewEra.Gameplay
{
    public partial class EnemyAttackController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            // Delegates the frame to the partial class's Update.
            Update(frameInfo, ref enemy, controller);
        }
    }
}
