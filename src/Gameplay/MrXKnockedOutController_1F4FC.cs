namespace Sor2NewEra.Gameplay
{
    public partial class MrXKnockedOutController_1F4FC : IEnemyMoveController
    {
        /// <summary>
        /// Knocked down like any enemy; a burst still running is over, so its angle step is
        /// cleared before the common knock-out takes over.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            enemy.abadedeSpecific_C2 = 0;
            EnemyKnockOutController.Update(frameInfo, ref enemy, controller);
        }
    }
}
