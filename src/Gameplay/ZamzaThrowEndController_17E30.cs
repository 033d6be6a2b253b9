namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Move controller that takes over once a throw ends or fails.
    /// </summary>
    public class ZamzaThrowEndController_17E30 : IEnemyMoveController
    {
    }
}
