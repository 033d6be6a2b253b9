/*
 * Works in two phases linked by the MoveEnded flag. While MoveEnded is clear, velocity.x is the
 * remaining dash speed, and velocity2.x gains it signed by facing. Once MoveEnded is set, frames
 * only wait for the animation. ReturnToStanding clears the flag so the next blitz starts in the
 * dash phase.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Skate's ground skateblitz move.
    /// </summary>
    public class SkateBlitzMoveController : IPlayerMoveController
    {
        /// <summary>
        /// Dashes along the ground at the blitz speed, slowing by 16384 a frame and hitting while
        /// it moves; when the dash stops (MoveEnded) the animation plays out. Skate stays
        /// vulnerable, so hits are checked first.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            if (controller.CheckBeingHit(frameInfo, ref character))
            {
                return;
            }
            // During hit pause the whole frame is skipped, dash included, and the pause only
            // counts down.
            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }
            if (subItem.IsAnimationOver())
            {
                ReturnToStanding(frameInfo, ref player, ref item, ref subItem, controller);
                return;
            }
            if (item.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                return;
            }
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, true, true);
            // Starting at 49152, the dash adds 49152, 32768 and 16384 to velocity2.x. The speed
            // then reaches 0 and MoveEnded is set, for 98304 in all.
            item.velocity2.x += subItem.IsFacingRight ? item.velocity.x : -item.velocity.x;
            item.velocity.x -= 16384;
            if (item.velocity.x <= 0)
            {
                item.velocity.x = 0;
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, true);
            }
        }

        private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
        {
            ref CharacterModel character = ref player.characterModel;
            // Clearing MoveEnded here keeps the next blitz from skipping its dash.
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = ObjectMode.STAND;
            character.comboResetTimer = 0;
        }
    }
}
