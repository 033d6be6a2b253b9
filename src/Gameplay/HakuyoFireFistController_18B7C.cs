namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Declared here with no members; the fire fist logic is not in this file.
    /// </summary>
    public class HakuyoFireFistController_18B7C : IEnemyMoveController
    {
    }
}
