namespace Sor2NewEra.Gameplay
{
    /* Location: 0x1562A - 0x156A4 */
    public class BarbonRoundKickController_1562A : IEnemyMoveController
    {
    }
}
