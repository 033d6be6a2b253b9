/*
 * Runs one frame of a character dropping into play. It falls until velocity.y and velocity3.y are
 * both non-negative, then lands with a landing animation and a sound. When that animation ends,
 * the character stands in mode 2 with 120 frames of invincibility. MoveEnded separates the falling
 * phase from the waiting-to-land phase.
 */
using Fusion;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class EnterScreenMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref ItemModel modelReference = ref player.characterModel.itemModel;
            ref SubItemModel subItemReference = ref modelReference.subItemModel;
            var entityId = subItemReference.objectIndex;
            // Once MoveEnded is set, later frames skip the fall and only wait for the landing
            // animation.
            if (!modelReference.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                modelReference.velocity3.y += modelReference.velocity.y;
                modelReference.velocity.y += 16384;
                if (modelReference.velocity.y < 0 || modelReference.velocity3.y < 0)
                {
                    return;
                }

                FlagUtilities.SetFlag(ref modelReference.status5, ObjectStatus5.b2_MoveEnded, true);
                // Both are zeroed so the standing state starts with no leftover vertical motion.
                modelReference.velocity.y = modelReference.velocity3.y = 0;
                subItemReference.SetAnimation(AnimationId.i1E_LandFromJump);
                frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx));
            }

            if (!subItemReference.IsAnimationOver())
            {
                return;
            }

            subItemReference.SetAnimation(AnimationId.i0_Standing);
            subItemReference.objectMode = 2;
            // Cleared so that the next move that relies on MoveEnded starts from the falling
            // phase.
            FlagUtilities.SetFlag(ref modelReference.status5, ObjectStatus5.b2_MoveEnded, false);
            FlagUtilities.SetFlag(ref modelReference.status1, ObjectStatus1.b7_Vulnerable, true);
            modelReference.invincibilityTimer = 120;
        }
    }
}
