using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x018040 in SOR2.
    public class ZamzaJumpRollController_18040 : IEnemyMoveController
    {
    }
}
