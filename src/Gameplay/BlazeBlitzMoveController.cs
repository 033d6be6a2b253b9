/*
 * Runs one frame of a forward leap attack on the character's model, all through refs into the
 * shared PlayerModel. While the leap is airborne, each frame checks for hits, moves the character
 * along the facing and adds a falling pull to the vertical speed. Landing sets MoveEnded and then
 * the move waits for its animation to finish. ReturnToStanding then hands control back by
 * switching to mode 2.
 */
using Fusion;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BlazeBlitzMoveController : IPlayerMoveController
    {
        /// <summary>
        /// Leaps forward with the speeds set by InitializeBlitz, hitting until it lands. The
        /// landing sets MoveEnded, and the end of the animation gives back vulnerability.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel modelReference = ref player.characterModel;
            ref ItemModel objectModel = ref modelReference.itemModel;
            ref SubItemModel subItemModel = ref objectModel.subItemModel;
            // Hit pause freezes the whole move, including the end-of-animation check, until the
            // timer counts down to zero.
            if (objectModel.hitPauseTimer != 0)
            {
                objectModel.hitPauseTimer--;
                return;
            }

            // The animation end is tested before MoveEnded, so a move that has landed still passes
            // through here once its animation finishes.
            if (subItemModel.IsAnimationOver())
            {
                FlagUtilities.SetFlag(ref objectModel.status1, ObjectStatus1.b7_Vulnerable, true);
                ReturnToStanding(frameInfo, ref player, ref objectModel, ref subItemModel, controller);
                return;
            }
            else if (objectModel.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                return;
            }

            controller.CheckHittingEntities_4FB2(frameInfo, ref modelReference, true, true, true);
            // velocity.x holds a speed, and the sign comes from the facing, so one value serves
            // both directions.
            objectModel.velocity2.x += subItemModel.IsFacingRight ? objectModel.velocity.x : -objectModel.velocity.x;
            // velocity3.y takes this frame's velocity.y before the increment below, so it traces
            // the arc.
            objectModel.velocity3.y += objectModel.velocity.y;
            // Each frame velocity.y rises by 16384; for example, a start of -131072 reaches 0
            // after 8 frames.
            objectModel.velocity.y += 16384;
            // Both must be non-negative: the speed has turned downward and velocity3.y has come
            // back to zero or past it.
            if (objectModel.velocity.y >= 0 && objectModel.velocity3.y >= 0)
            {
                FlagUtilities.SetFlag(ref objectModel.status5, ObjectStatus5.b2_MoveEnded, true);
                // Copied to a local because a lambda cannot capture ref locals.
                var playerEntityId = subItemModel.objectIndex;
                frameInfo.Schedule(() => new AudioEffect(playerEntityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx));
                // Clamped to zero so that an overshoot on the landing frame is not carried into
                // the next move.
                objectModel.velocity3.y = 0;
            }
        }

        private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
        {
            ref CharacterModel modelReference = ref player.characterModel;
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
            item.velocity3.y = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            modelReference.comboResetTimer = 0;
        }
    }
}
