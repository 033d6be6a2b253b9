namespace Sor2NewEra.Gameplay
{
    /* Location: 0x156DC - 0x15718 */
    public class BarbonController_156DC : IEnemyMoveController
    {
    }
}
