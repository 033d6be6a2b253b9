/*
 * Runs one frame of a defensive special that hits from its first frame but starts its jump arc
 * only from animation frame 21. While it is airborne it drifts backward relative to the facing.
 * Landing sets MoveEnded, and the end of the animation returns the character to standing. A hit
 * that connects is remembered in isHittingSomeone and is charged as a health cost only in
 * ReturnToStanding, once the move is over.
 */
using Fusion;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BlazeDefSpecialMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref CharacterModel modelReference = ref player.characterModel;
            ref ItemModel objectModel = ref modelReference.itemModel;
            ref SubItemModel subItemModel = ref objectModel.subItemModel;
            // Hit pause stops the move and the animation-end check alike.
            if (objectModel.hitPauseTimer != 0)
            {
                objectModel.hitPauseTimer--;
                return;
            }

            if (subItemModel.IsAnimationOver())
            {
                ReturnToStanding(frameInfo, ref player, ref objectModel, ref subItemModel, controller);

                return;
            }
            else if (objectModel.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                return;
            }

            controller.CheckHittingEntities_4FB2(frameInfo, ref modelReference, true, true, true);
            // isHittingSomeone stays set across frames, so a single connecting frame is enough to
            // make the move cost health at the end.
            if (objectModel.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
            {
                modelReference.isHittingSomeone = true;
            }

            // Before frame 21 the move only hits; velocity and position are not touched.
            if (subItemModel.currentAnimationFrameProgress < 21)
            {
                return;
            }

            objectModel.velocity3.y += objectModel.velocity.y;
            objectModel.velocity.y += 16384;
            // The landing frame returns before the backward drift, so the drift stops on the frame
            // the move lands.
            if (objectModel.velocity.y >= 0 && objectModel.velocity3.y >= 0)
            {
                FlagUtilities.SetFlag(ref objectModel.status5, ObjectStatus5.b2_MoveEnded, true);
                var playerEntityId = subItemModel.objectIndex;
                frameInfo.Schedule(() => new AudioEffect(playerEntityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx));
                objectModel.velocity3.y = 0;

                return;
            }

            // Shifting by 16 multiplies by 65536: facing right gives -65536 per frame, facing left
            // +65536.
            objectModel.velocity2.x += (subItemModel.IsFacingRight ? -1 : 1) << 16;
        }

        private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
        {
            ref CharacterModel modelReference = ref player.characterModel;
            item.velocity3.y = 0;
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            modelReference.comboResetTimer = 0;
            // The flag is cleared here so that the 8 health is charged once per move, and only if
            // a hit connected.
            if (modelReference.isHittingSomeone)
            {
                modelReference.isHittingSomeone = false;
                modelReference.health -= 8;
                CharacterController.UpdateVisualHealth(frameInfo, in modelReference, -1, true, true);
            }
        }
    }
}
