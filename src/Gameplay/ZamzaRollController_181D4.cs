using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0181D4 in SOR2.
    public class ZamzaRollController_181D4 : IEnemyMoveController
    {
    }
}
