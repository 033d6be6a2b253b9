using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0183C6 in SOR2.
    public class ZamzaShadowStay2Controller_183C6 : IEnemyMoveController
    {
    }
}
