/*
 * Runs one frame of a ground special that stays in place, hits each frame and ends with its
 * animation. Being hit, then hit pause, are checked first, and either one stops the frame. When
 * the animation ends, ReturnToStanding switches to mode 2 and charges the move's health cost.
 */
using Fusion;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BlazeOffSpecialMoveController : IPlayerMoveController
    {
        /// <summary>
        /// A ground special: it hits until its animation ends, with hit pause freezing it.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel modelReference = ref player.characterModel;
            ref ItemModel objectModel = ref modelReference.itemModel;
            ref SubItemModel subItemModel = ref objectModel.subItemModel;
            // Checked before hit pause, so a hit taken during the pause still interrupts the move.
            if (controller.CheckBeingHit(frameInfo, ref modelReference))
            {
                return;
            }
            if (objectModel.hitPauseTimer != 0)
            {
                objectModel.hitPauseTimer--;
                return;
            }
            if (subItemModel.IsAnimationOver())
            {
                ReturnToStanding(frameInfo, ref player, ref objectModel, ref subItemModel, controller);
                return;
            }
            controller.CheckHittingEntities_4FB2(frameInfo, ref modelReference, true, true, true);
        }

        private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
        {
            ref CharacterModel modelReference = ref player.characterModel;
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            modelReference.comboResetTimer = 0;
            // The cost of 8 health is charged only here, so a move left early through
            // CheckBeingHit does not pay it.
            modelReference.health -= 8;
            CharacterController.UpdateVisualHealth(frameInfo, in modelReference, -1, true, true);
        }
    }
}
