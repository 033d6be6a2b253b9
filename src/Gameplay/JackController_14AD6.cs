namespace Sor2NewEra.Gameplay
{
    public class JackController_14AD6 : IEnemyMoveController
    {
    }
}
