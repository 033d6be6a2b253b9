/*
 * Runs one frame of the attack performed while holding a grabbed opponent. Under hasImprovements,
 * the grab is first cancelled if there is no target or the grabbing flag is gone, except during
 * two animation pairs. While the animation plays it checks for hits. At its end it either loops
 * into another front-grab attack or releases the grab, depending on the opponent's mode and
 * grabComboCount.
 */
using Fusion;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class GrabAttackComboMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            bool isOpponentModeSix = false;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel characterModel = ref player.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // Added: always return control to player if it is a grabbing move that cannot be cancelled
            if (GameSessionConfiguration.data.hasImprovements)
            {
                // Shifting by 1 pairs the animation IDs, so cases 39 and 34 cover IDs 78–79 and
                // 68–69, which skip the check.
                switch (subItemModel.currentAnimationId >> 1)
                {
                    case 39:
                    case 34:
                        break;
                    default:
                        // A negative attackedCharacterId means there is no target.
                        if (characterModel.attackedCharacterId < 0 || !itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing))
                        {
                            CharacterController.CancelGrab(frameInfo, ref characterModel, true);
                            return;
                        }
                        break;
                }
            }

            if (controller.CheckBeingHit(frameInfo, ref characterModel))
            {
                return;
            }

            if (!subItemModel.IsAnimationOver())
            {
                controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, true, true);
                return;
            }
            StandingMoveController.TryClearPauseTimerFix(ref itemModel);

            // The lambda sets a captured bool because it cannot write to the ref locals of this
            // method.
            game.ActOnSubItem(characterModel.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) => isOpponentModeSix = subItem.objectMode == 6);
            if (!isOpponentModeSix)
            {
                // Each finished attack adds 2; from 0 the count goes 2 and 4, which both loop back
                // to GrabFront, and then 6, which releases the grab.
                itemModel.grabComboCount += 2;
                if (itemModel.grabComboCount < 6)
                {
                    subItemModel.SetAnimation(AnimationId.i8_GrabFront);
                    subItemModel.objectMode = 26;

                    return;
                }
            }
            // An opponent in mode 6 skips the loop and the grab is released straight away.
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing, false);
            itemModel.grabComboCount = 0;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
            subItemModel.objectMode = 2;
            // Added
            if (GameSessionConfiguration.data.hasImprovements)
            {
                // Chained assignment: both timers are set to 0 so that control returns without
                // delay.
                characterModel.comboResetTimer = player.extraDelayAfterMove = 0;
            }
        }
    }
}
