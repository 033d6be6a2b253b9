namespace Sor2NewEra.Gameplay
{
    /* Location: 0x157CA - 0x157D0 */
    public class BarbonBlockRecoilController_157CA : IEnemyMoveController
    {
    }
}
