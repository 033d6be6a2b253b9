using UnityEngine;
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

    /// <summary>
    /// Starts the drop of the boss waiting hidden above the screen once a player is within 64
    /// horizontally (or he is left of the screen): he faces the player, shows again and falls
    /// from rest in mode 52.
    /// </summary>
    public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        BearInitializeFallController_128BE.Update(frameInfo, ref enemy, controller, 52);
    }
}
}
