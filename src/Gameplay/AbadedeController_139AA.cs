using UnityEngine;
using S16.MemoryMappedHardware;
using Sor2NewEra.Audio;
using Sor2NewEra.Models;
using Sor2NewEra.Physics;
using Sor2NewEra.Util;
using Sor2NewEra.MemoryMapped;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public partial class AbadedeController_139AA : IEnemyMoveController {
    /// <summary>
    /// Thin wrapper so initialization can call the static Update directly.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        Update(frameInfo, ref enemy, controller);
    }
}
}
