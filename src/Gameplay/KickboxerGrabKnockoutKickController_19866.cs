/*
 * Runs a kickboxer's knockout kick on a grabbed victim. While the animation plays, each frame
 * checks for hits; once it has ended and modeTimer counts down, the victim's being-grabbed flag is
 * cleared, the grab is cancelled and he moves to objectMode 30 with the Attack10 animation. On any
 * frame where the victim has already lost that flag, the grab is cancelled at once.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class KickboxerGrabKnockoutKickController_19866 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (controller.CheckBeingHit(frameInfo, ref character))
            {
                return;
            }

            if (item.hitPauseTimer != 0)
            {
                --item.hitPauseTimer;
                return;
            }

            bool isTargetGrabbed = false;
            game.ActOnItem(character.attackedCharacterId,
                (ref GameModel game, ref ItemModel item) =>
                {
                    isTargetGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
                });

            if (!isTargetGrabbed)
            {
                KickboxerGrabKneeController_197F6.CancelGrab_1983E(ref enemy);
                return;
            }

            if (!subItem.IsAnimationOver())
            {
                controller.CheckHittingEntities_4FB2(
                    frameInfo, 
                    ref character, 
                    true, 
                    false, 
                    false);

                return;
            }

            // Counted only after the animation has ended, decrementing before the test, so a count
            // of 1 finishes on the first frame after it.
            if (--enemy.modeTimer != 0)
            {
                return;
            }

            game.ActOnItem(character.attackedCharacterId,
                (ref GameModel game, ref ItemModel item) =>
                {
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
                });

            KickboxerGrabKneeController_197F6.CancelGrab_1983E(ref enemy);

            // Set after CancelGrab_1983E, overriding the standing objectMode and animation it just
            // applied.
            subItem.objectMode = 30;
            subItem.SetAnimation(AnimationId.i34_Attack10);
        }
    }
}
