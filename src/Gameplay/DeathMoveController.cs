/*
 * Runs one frame of a character's death: it is knocked into an arc, bounces once on landing, and
 * then settles. MoveEnded marks the bounce. Before the bounce, the first branch moves the
 * character and tests the landing. After it, the else-if branch carries the smaller second arc.
 * Once the second arc lands, the status flags are cleared, the weapon is dropped, a death voice
 * keyed by CodeId is scheduled, and mode 8 takes over with a timer.
 */
using Fusion;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class DeathMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            // A plain local is needed because the scheduled lambda captures it; every switch
            // branch assigns it.
            string deathSound;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel modelReference = ref player.characterModel;
            ref ItemModel modelClone = ref modelReference.itemModel;
            ref SubItemModel subItemReference = ref modelClone.subItemModel;
            if (modelClone.hitPauseTimer != 0)
            {
                modelClone.hitPauseTimer--;
                return;
            }

            var entityId = subItemReference.objectIndex;
            if (!modelClone.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                // * binds tighter than <<, so this is (knockedAndThrownVelocityX * sign) << 16; a
                // value of 3 while facing right gives -196608, pushing away from the facing.
                modelClone.velocity2.x += (modelReference.knockedAndThrownVelocityX) * (subItemReference.IsFacingRight ? -1 : 1) << 16;
                modelClone.velocity3.y += modelClone.velocity.y;
                modelClone.velocity.y += 16384;
                // The character stays airborne until the speed turns downward and velocity3.y is
                // back at zero or above.
                if (modelClone.velocity.y < 0 || modelClone.velocity3.y < 0)
                {
                    return;
                }

                controller.CheckGroundBounceEffect_EADE(frameInfo, ref modelReference, false);
                FlagUtilities.SetFlag(ref modelClone.status1, ObjectStatus1.b3_IsAttacking, true);
                frameInfo.Schedule(() => new GroundDustEffect(entityId));

                // An arithmetic shift that halves the speed for the bounce: 3 becomes 1, and -3
                // becomes -2, because it rounds toward negative infinity.
                modelReference.knockedAndThrownVelocityX >>= 1;
                FlagUtilities.SetFlag(ref modelClone.status5, ObjectStatus5.b2_MoveEnded, true);
                modelClone.velocity2.y = 0;
                // Set to -1 so that next frame the else-if branch below, which tests velocity3.y <
                // 0, carries the bounce arc.
                modelClone.velocity3.y = -1;
                // At 16384 a frame, this upward speed of -114688 turns downward after 7 frames.
                modelClone.velocity.y = -114688;
                subItemReference.SetAnimation(AnimationId.i16_LyingDown);

                return;
            }
            else if (modelClone.velocity3.y < 0)
            {
                modelClone.velocity2.x += (modelReference.knockedAndThrownVelocityX) * (subItemReference.IsFacingRight ? -1 : 1) << 16;
                modelClone.velocity3.y += modelClone.velocity.y;
                modelClone.velocity.y += 16384;
                // While the speed is still negative, the arc is rising and the frame ends here;
                // once it is not, control falls to the velocity3.y test below.
                if (modelClone.velocity.y < 0)
                {
                    return;
                }
            }

            if (modelClone.velocity3.y < 0)
            {
                return;
            }

            // All status1 flags are cleared at once.
            modelClone.status1 = 0;
            modelClone.modeSpecificTimer = 60;
            // The timer doubles to 120 only for object 0, with no lives left, when the session
            // option is on.
            if (GameSessionConfiguration.data.hasNinpoKageBunshin && subItemReference.objectIndex == 0 && modelReference.lives == 0)
            {
                modelClone.modeSpecificTimer = 120;
            }
            subItemReference.objectMode = 8;

            CharacterController.DisposeWeapon(ref game, ref modelReference);
            // CodeId picks the voice clip; any value outside 0 to 3 uses the default one.
            switch (subItemReference.CodeId)
            {
                case 0:
                    deathSound = "35";
                    break;
                case 1:
                    deathSound = "52";
                    break;
                case 2:
                    deathSound = "23";
                    break;
                case 3:
                    deathSound = "24";
                    break;
                default:
                    deathSound = "11";
                    break;
            }
            frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, deathSound, AudioEffect.Channel.voice, false));
        }
    }
}
