/*
 * Holds the helpers that end the boss's moves, and the update that follows the released back slam.
 * loc_1397C makes him vulnerable again, clears both grab bits and then stands him through
 * ReturnToStanding_1398E. That method resets mode and timer to 0 and sets the standing animation
 * in object mode 2. PlayCheeringSound_13A34 schedules a sound only when levelId is 3.
 */
using UnityEngine;
using Sor2NewEra;
using Sor2NewEra.Gameplay;
namespace Sor2NewEra.Gameplay {
public class AbadedeController_13954 : IEnemyMoveController {
    /// <summary>
    /// Clearing both grab bits keeps a partner from staying linked to the boss after the move.
    /// </summary>
    public static void loc_1397C(ref EnemyModel enemy) {
        ref ItemModel item = ref enemy.characterModel.itemModel;
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
        ReturnToStanding_1398E(ref enemy);
    }
    public static void ReturnToStanding_1398E(ref EnemyModel enemy) {
        ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
        enemy.mode = 0;
        enemy.modeTimer = 0;
        subItem.SetAnimation(AnimationId.i0_Standing);
        subItem.objectMode = 2;
    }
    public static void PlayCheeringSound_13A34(IUpdateFrameControllableInfo frameInfo) {
        if (frameInfo.EditableGameState.levelId != 3)
            return;

        frameInfo.Schedule(() => new AudioEffect(-1, ContentPacks.OriginalPackHash, "SE44", AudioEffect.Channel.sfx), 0);
    }

    /// <summary>
    /// After the back slam is released: the boss stays in the slam until its animation ends,
    /// then the move ends and he stands, hittable again.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
        if (!enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
            return;
        // The enemy-move flag is cleared first; loc_1397C does not touch it.
        FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
        loc_1397C(ref enemy);
    }
}
}
