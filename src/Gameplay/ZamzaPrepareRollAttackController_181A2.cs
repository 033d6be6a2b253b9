using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x0181A2 in SOR2.
    public class ZamzaPrepareRollAttackController_181A2 : IEnemyMoveController
    {
    }
}
