using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x017F10 in SOR2.
    public class ZamzaBlockController_17F10 : IEnemyMoveController
    {
    }
}
