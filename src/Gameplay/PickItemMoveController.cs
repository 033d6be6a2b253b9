/*
 * Keeps the character not vulnerable each frame until the pick-up animation is over. It then
 * zeroes vertical offset, makes the character vulnerable again, clears grabbing and the grab combo
 * count, and stands.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class PickItemMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref ItemModel item = ref player.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // This is set on every frame, so the flag cannot be left vulnerable mid-animation.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);

            if (!subItem.IsAnimationOver())
            {
                return;
            }

            item.velocity3.y = 0;

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
            item.grabComboCount = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = ObjectMode.STAND;
        }
    }
}
