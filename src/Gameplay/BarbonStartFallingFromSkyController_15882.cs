namespace Sor2NewEra.Gameplay
{
    /* Location: 0x15882 - 0x15888 */
    public partial class BarbonStartFallingFromSkyController_15882 : IEnemyMoveController
    {
        /// <summary>
        /// Each frame this only delegates to CheckFalling, which is also called on the spawn frame
        /// of the sky start.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            CheckFalling(frameInfo, ref enemy, controller);
        }
    }
}
