
/*
 * Runs the defensive special until its animation ends, checking hits every frame and latching any
 * hit in isHittingSomeone. The return to standing restores b7_Vulnerable and, if a hit landed,
 * costs the user 8 health once.
 */
namespace Sor2NewEra.Gameplay
{
    public class MaxDefSpecialMoveController : IPlayerMoveController
    {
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
            if (!subItem.IsAnimationOver())
            {
                controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, true, true);
                // The flag is only latched here, never cleared, so a single hitting frame is
                // enough to trigger the cost.
                if (item.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
                {
                    character.isHittingSomeone = true;
                }
            }
            else
            {
                ReturnToStanding(frameInfo, ref player, ref item, ref subItem, controller);
            }
        }

        private void ReturnToStanding(
            IUpdateFrameControllableInfo frameInfo,
            ref PlayerModel player,
            ref ItemModel item,
            ref SubItemModel subItem,
            CharacterController controller)
        {
            ref var character = ref player.characterModel;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            character.comboResetTimer = 0;
            // For example, health 30 becomes 22. The flag is cleared first, so the cost applies
            // once per special.
            if (character.isHittingSomeone)
            {
                character.isHittingSomeone = false;
                character.health -= 8;
                CharacterController.UpdateVisualHealth(frameInfo, in character, -1, true, true);
            }
        }
    }
}
