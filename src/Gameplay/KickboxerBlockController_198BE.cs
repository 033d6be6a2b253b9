using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class KickboxerBlockController_198BE : IEnemyMoveController
    {
    }
}
