
/*
 * Runs the blitz special frame by frame. Hit pause freezes it, and the end of the animation
 * decides when it finishes.
 */
namespace Sor2NewEra.Gameplay
{
    public class MaxBlitzMoveController : IPlayerMoveController
    {
        /// <summary>
        /// Charges forward and up with the speeds set by InitializeBlitz, hitting on the way, and
        /// stops once landed. Vulnerability, removed when the blitz started, comes back when the
        /// animation ends.
        /// </summary>
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player,
            PlayerController controller)
        {
            ref var character = ref player.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            if (item.hitPauseTimer != 0)
            {
                --item.hitPauseTimer;
                return;
            }
            if (subItem.IsAnimationOver())
            {
                item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
                ReturnToStanding(frameInfo, ref player, ref item, ref subItem, controller);
                return;
            }
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, true, true);
            // velocity.x is a magnitude applied along the facing side, so the same value charges
            // left or right.
            item.velocity2.x += subItem.IsFacingRight ? item.velocity.x : -item.velocity.x;
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;
            // After landing, all speeds are zeroed, so the remaining animation frames stay in
            // place while the hit check still runs.
            if (item.velocity.y >= 0 && item.velocity3.y >= 0)
            {
                item.velocity.x = 0;
                item.velocity.y = 0;
                item.velocity3.y = 0;
            }
        }

        /// <summary>
        /// The caller restores vulnerability just before this; the controller parameter is not used
        /// here.
        /// </summary>
        private void ReturnToStanding(
            IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player,
            ref ItemModel item,
            ref SubItemModel subItem,
            CharacterController controller)
        {
            ref var character = ref player.characterModel;
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            character.comboResetTimer = 0;
        }
    }
}
