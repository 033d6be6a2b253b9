namespace Sor2NewEra.Gameplay
{
    public partial class NinjaThrowController_1BA82 : IEnemyMoveController
    {
    }
}
