/*
 * Runs one frame of a special move: a nonzero hit pause holds the move still, otherwise the
 * fighter hits entities until the animation ends and then returns to standing. Returning to
 * standing makes the fighter vulnerable again, clears vertical velocity3, resets the combo timer,
 * and costs 8 health only if a hit landed during the move.
 */
namespace Sor2NewEra.Gameplay;

public class SkateDefSpecialMoveController : IPlayerMoveController
{
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
    {
        ref var chara = ref player.characterModel;
        ref var item = ref chara.itemModel;
        ref var subItem = ref item.subItemModel;

        if (item.hitPauseTimer != 0)
        {
            item.hitPauseTimer--;
        }
        else if (subItem.IsAnimationOver())
        {
            ReturnToStanding(frameInfo, ref player, ref item, ref subItem, controller);
        }
        else
        {
            controller.CheckHittingEntities_4FB2(frameInfo, ref chara);
            // The hit flag is latched into isHittingSomeone, so the 8-health cost applies if any
            // frame of the move hit someone, not only the final one.
            if (item.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
            {
                chara.isHittingSomeone = true;
            }
        }
    }

    private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
    {
        ref var chara = ref player.characterModel;

        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
        item.velocity3.y = 0;
        subItem.SetAnimation(AnimationId.i0_Standing);
        subItem.objectMode = (int)ObjectModes.Standing;
        chara.comboResetTimer = 0;

        if (chara.isHittingSomeone)
        {
            chara.isHittingSomeone = false;
            chara.health -= 8;
            CharacterController.UpdateVisualHealth(frameInfo, chara, -1);
        }
    }
}
