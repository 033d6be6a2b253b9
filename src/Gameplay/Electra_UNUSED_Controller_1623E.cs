namespace Sor2NewEra.Gameplay
{
    public partial class Electra_UNUSED_Controller_1623E : IEnemyMoveController
    {
    }
}
