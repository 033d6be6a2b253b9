using Sor2NewEra.GameData;
using Sor2NewEra.GameSystems;
using Sor2NewEra.Gameplay.Object;

namespace Sor2NewEra.Gameplay
{
    public partial class BikerBeingHitController_1CFEC : IEnemyMoveController
    {
    }
}
