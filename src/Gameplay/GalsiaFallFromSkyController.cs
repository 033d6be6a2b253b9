namespace Sor2NewEra.Gameplay
{
    public partial class GalsiaFallFromSkyController : IEnemyMoveController
    {
    }
}
