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

        /// <summary>
        /// Holds Barbon hidden above the screen until a player is within 64 horizontally (or he
        /// is left of the screen), then shows him and starts the fall of mode 50 from rest.
        /// </summary>
        public static void CheckFalling(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            BearInitializeFallController_128BE.Update(frameInfo, ref enemy, controller, 50);
        }
    }
}
