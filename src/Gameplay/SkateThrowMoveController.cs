/*
 * Drives a grab throw frame by frame. The thrower is kept not vulnerable while the animation
 * plays; at its end the thrower becomes vulnerable, scores 200, releases the grab, and under
 * improvements gets 10 invincibility frames.
 */
namespace Sor2NewEra.Gameplay;

public class SkateThrowMoveController : IPlayerMoveController
{
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
    {
        ref var chara = ref player.characterModel;
        ref var item = ref chara.itemModel;
        ref var subItem = ref item.subItemModel;

        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);

        if (subItem.IsAnimationOver())
        {
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            CharacterController.AddScore(frameInfo, ref chara, 200);
            CharacterController.CancelGrab(frameInfo, ref chara, true);

            if (GameSessionConfiguration.data.hasImprovements)
            {
                item.invincibilityTimer = 10;
            }
        }
        else if (subItem.currentAnimationFrameProgress == 19)
        {
            // Vertical velocity3 is cleared on animation frame 19 only.
            item.velocity3.y = 0;
        }
    }
}
