namespace Sor2NewEra.Gameplay
{
    public partial class EnemyBeingHitController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            Update(frameInfo, ref enemy, controller);
        }
    }
}
