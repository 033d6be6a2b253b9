using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0183D8 in SOR2.
    public class ZamzaShadowFadeInController_183D8 : IEnemyMoveController
    {
    }
}
