using System.Runtime.CompilerServices;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Stab move for Jack; it defines no behaviour of its own.
    /// </summary>
    public class JackStabController : IEnemyMoveController
    {
    }
}
