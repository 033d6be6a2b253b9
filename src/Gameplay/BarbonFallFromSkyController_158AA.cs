namespace Sor2NewEra.Gameplay
{
    /* Location: 0x158AA - 0x158E2 */
    public class BarbonFallFromSkyController_158AA : IEnemyMoveController
    {
    }
}
