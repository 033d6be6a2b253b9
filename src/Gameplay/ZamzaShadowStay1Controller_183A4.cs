using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0183A4 in SOR2.
    public class ZamzaShadowStay1Controller_183A4 : IEnemyMoveController
    {
    }
}
