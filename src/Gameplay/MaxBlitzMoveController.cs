using Items;
using SubItems;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Ends the blitz move without touching vulnerability or health.
    /// </summary>
    public class MaxBlitzMoveController : IPlayerMoveController
    {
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
