namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Move controller for the fighter's uppercut.
    /// </summary>
    public class ZamzaUppercutController_1823E : IEnemyMoveController
    {
    }
}
