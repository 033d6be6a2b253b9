namespace Sor2NewEra.Gameplay;

public class SkateOffSpecialMoveController : IPlayerMoveController
{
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
