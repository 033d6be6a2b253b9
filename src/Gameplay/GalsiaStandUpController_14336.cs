namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Declared here with no members; any moves it has are not shown.
    /// </summary>
    public class GalsiaStandUpController_14336 : IEnemyMoveController
    {
    }
}
