namespace Sor2NewEra.Gameplay;

public class SkateOffSpecialMoveController : IPlayerMoveController
{
    /// <summary>
    /// Springs up with the upward speed given when the special started, hitting on the way; the
    /// move ends at the landing or at the end of the animation, whichever comes first.
    /// </summary>
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
    {
        ref var chara = ref player.characterModel;
        ref var item = ref chara.itemModel;
        ref var subItem = ref item.subItemModel;

        if (controller.CheckBeingHit(frameInfo, ref chara))
        {
            return;
        }
        if (item.hitPauseTimer != 0)
        {
            item.hitPauseTimer--;
            return;
        }
        item.velocity3.y += item.velocity.y;
        item.velocity.y += 16384;
        if (subItem.IsAnimationOver() || item.velocity.y >= 0 && item.velocity3.y >= 0)
        {
            ReturnToStanding(frameInfo, ref player, ref item, ref subItem, controller);
            return;
        }
        controller.CheckHittingEntities_4FB2(frameInfo, ref chara);
    }

    /// <summary>
    /// Unlike the defensive variant, this always costs 8 health and leaves the vulnerable flag as
    /// it is.
    /// </summary>
    private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
    {
        ref var chara = ref player.characterModel;

        item.velocity3.y = 0;
        subItem.SetAnimation(AnimationId.i0_Standing);
        subItem.objectMode = (int)ObjectModes.Standing;
        chara.comboResetTimer = 0;

        chara.health -= 8;
        CharacterController.UpdateVisualHealth(frameInfo, chara, -1);
    }
}
