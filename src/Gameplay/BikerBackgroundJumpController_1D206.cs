using Sor2NewEra.GameSystems;
using Sor2NewEra.Gameplay.Object;
using Sor2NewEra.UtilityClasses;

namespace Sor2NewEra.Gameplay
{
    public partial class BikerBackgroundJumpController_1D206 : IEnemyMoveController
    {
    }
}
