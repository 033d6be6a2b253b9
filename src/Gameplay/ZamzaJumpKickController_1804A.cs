using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01804A in SOR2.
    public class ZamzaJumpKickController_1804A : IEnemyMoveController
    {
    }
}
