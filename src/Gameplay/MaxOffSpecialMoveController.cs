using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Max Thunder's aerial off special move.
    /// </summary>
    public class MaxOffSpecialMoveController : IPlayerMoveController
    {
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
