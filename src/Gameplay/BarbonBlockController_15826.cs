namespace Sor2NewEra.Gameplay
{
    /* Location: 0x15826 - 0x1582C */
    public class BarbonBlockController_15826 : IEnemyMoveController
    {
    }
}
