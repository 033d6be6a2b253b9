/*
 * Runs one frame of a front grab throw, keeping the thrower invulnerable throughout. When the
 * animation ends, 200 points are awarded and the grab is cancelled. Only CodeId 2 moves during the
 * throw, and only from animation frame 24 with nextAnimationId of 78 or above; every other
 * character simply waits.
 */
using Fusion;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class FrontGrabThrowMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel characterModel = ref player.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // Cleared on every frame, so the thrower cannot be hit for the whole throw.
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
            if (subItemModel.IsAnimationOver())
            {
                CharacterController.AddScore(frameInfo, ref characterModel, 200, true);
                CharacterController.CancelGrab(frameInfo, ref characterModel, true);
            }
            else
            {
                if (subItemModel.CodeId != 2 || subItemModel.nextAnimationId < 78 || subItemModel.currentAnimationFrameProgress < 24)
                {
                    return;
                }

                // From frame 24 up to frame 55 the thrower slides 98304 per frame (1.5 × 65536)
                // against the facing.
                if (subItemModel.currentAnimationFrameProgress < 56)
                {
                    itemModel.velocity2.x += (subItemModel.IsFacingRight ? -1 : 1) * 98304;
                }
                itemModel.velocity3.y += itemModel.velocity.y;
                itemModel.velocity.y += 16384;
                if (itemModel.velocity.y < 0 || itemModel.velocity3.y < 0)
                {
                    return;
                }

                // After landing, the next frame gives velocity3.y += 0 and velocity.y = 16384;
                // both are non-negative, so they are zeroed again and the character stays put.
                itemModel.velocity.y = 0;
                itemModel.velocity3.y = 0;
            }
        }
    }
}
