using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x018364 in SOR2.
    public class ZamzaShadowDropController_18364 : IEnemyMoveController
    {
    }
}
