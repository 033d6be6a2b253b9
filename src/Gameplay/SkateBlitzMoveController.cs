using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Skate's ground skateblitz move.
    /// </summary>
    public class SkateBlitzMoveController : IPlayerMoveController
    {
        /// <summary>
        /// Clears the end flag so the next move starts fresh, then stands and resets combo timing.
        /// </summary>
        private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
        {
            ref CharacterModel character = ref player.characterModel;
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = ObjectMode.STAND;
            character.comboResetTimer = 0;
        }
    }
}
