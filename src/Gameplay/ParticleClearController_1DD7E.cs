namespace Sor2NewEra.Gameplay
{
    public partial class ParticleClearController_1DD7E : IEnemyMoveController
    {
        /// <summary>
        /// Instance entry point that defers to the static Update, which other controllers also call
        /// directly.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

    }
}
