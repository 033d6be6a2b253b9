using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01847A in SOR2.
    public class ZamzaController_1847A : IEnemyMoveController
    {
    }
}
