using System.Diagnostics.CodeAnalysis;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Declared here with no members; the jump kick logic is not in this file.
    /// </summary>
    public class HakuyoJumpKickController_18B44 : IEnemyMoveController
    {
    }
}
