using System.Runtime.CompilerServices;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Move controller for Jet; it defines no behaviour of its own.
    /// </summary>
    public class JetAfterDropSlamController_1A722 : IEnemyMoveController
    {
    }
}
