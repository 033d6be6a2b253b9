namespace Sor2NewEra.Gameplay
{
    /* Location: 0x158AA - 0x158E2 */
    public class BarbonFallFromSkyController_158AA : IEnemyMoveController
    {
        /// <summary>
        /// Barbon drops in from above the screen and stands on landing.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (GalsiaFallFromSkyController.Fall(frameInfo, ref enemy))
            {
                BarbonThrowController_15682.ReturnToStanding_15712(frameInfo, ref enemy, controller);
            }
        }
    }
}
