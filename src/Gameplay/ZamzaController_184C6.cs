using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0184C6 in SOR2.
    public class ZamzaController_184C6 : IEnemyMoveController
    {
    }
}
