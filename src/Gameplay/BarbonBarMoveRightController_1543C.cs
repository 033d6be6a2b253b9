namespace Sor2NewEra.Gameplay
{
    /* Location: 0x1543C - 0x15458 */
    public class BarbonBarMoveRightController_1543C : IEnemyMoveController
    {
    }
}
