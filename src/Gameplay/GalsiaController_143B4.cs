namespace Sor2NewEra.Gameplay
{
    public partial class GalsiaController_143B4 : IEnemyMoveController
    {
        /// <summary>
        /// Each frame the move is delegated to the shared Galsia update.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }
    }
}
