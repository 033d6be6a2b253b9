using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01812E in SOR2.
    public class ZamzaSlideController_1812E : IEnemyMoveController
    {
    }
}
