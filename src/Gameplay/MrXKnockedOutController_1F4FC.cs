namespace Sor2NewEra.Gameplay
{
    public partial class MrXKnockedOutController_1F4FC : IEnemyMoveController
    {
    }
}
