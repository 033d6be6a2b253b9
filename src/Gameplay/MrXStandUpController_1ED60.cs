using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class MrXStandUpController_1ED60 : IEnemyMoveController
    {
    }
}
