namespace Sor2NewEra.Gameplay
{
    public partial class VehelitsHitReactionController_20B16 : IEnemyMoveController
    {
    }
}
