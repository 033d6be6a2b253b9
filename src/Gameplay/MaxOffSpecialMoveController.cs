using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Max Thunder's aerial off special move.
    /// </summary>
    public class MaxOffSpecialMoveController : IPlayerMoveController
    {
        /// <summary>
        /// Hits until the animation ends. The special starts with no upward speed for this
        /// fighter, so the aerial part is all in the animation.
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
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, true, true);
        }

        /// <summary>
        /// Ends the move and takes 8 health as its cost; the HUD health is updated to match.
        /// </summary>
        private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
        {
            ref CharacterModel character = ref player.characterModel;
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = ObjectMode.STAND;
            character.comboResetTimer = 0;
            character.health -= 8;

            CharacterController.UpdateVisualHealth(frameInfo, in character);
        }
    }
}
