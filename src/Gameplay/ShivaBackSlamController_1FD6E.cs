namespace Sor2NewEra.Gameplay
{
    public partial class ShivaBackSlamController_1FD6E : IEnemyMoveController
    {
    }
}
