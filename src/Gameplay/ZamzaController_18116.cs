using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x018116 in SOR2.
    public class ZamzaController_18116 : IEnemyMoveController
    {
    }
}
