/*
 * Two fixed SpriteEffect presets from the original content pack. GoEffect is a screen-anchored
 * sprite near the right edge that also plays the sound "SE25". GroundDustEffect is a dust sprite
 * that follows its reference entity horizontally.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class GoEffect : SpriteEffect
    {
        /// <summary>
        /// Compared in Equals, so two GoEffects with different ids are never matched.
        /// </summary>
        private int instanceId;
        /// <summary>
        /// Wider matching window of 300 frames, where the base sprite uses 1.
        /// </summary>
        protected override int FramesToBeReused => 5 * 60;

        public GoEffect(int instanceId)
            : base(ContentPacks.OriginalPackHash, 78, -1,
                  new Vector2(Sor2NewEra.Gameplay.GameModel.ScreenWidth - 64, 141f), DefaultInFrontZOrder,
                  SpriteEffect.PositioningStrategy.AccompanyScreen, 0, true, 0)

        {
            this.instanceId = instanceId;
        }

        protected override bool Equals(AViewEffect y)
        {
            if (!(y is GoEffect))
            {
                return false;
            }

            return ((GoEffect)y).instanceId == instanceId && base.Equals(y);
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            // The sound plays on the session object on each OnPlay, before the sprite is set up.
            AudioEffect.PlaySound("SE25");
            base.OnPlay(root, skipFrames);
        }
    }

    /// <summary>
    /// Ground dust visual effect when bosses are laning.
    /// </summary>
    public class GroundDustEffect : SpriteEffect
    {
        /// <summary>
        /// The vertical position is set once on the first update; afterwards only x follows the
        /// entity.
        /// </summary>
        public GroundDustEffect(int referenceEntityId)
            : base(ContentPacks.OriginalPackHash, 84, referenceEntityId, Vector2.zero, DefaultInFrontZOrder,
                  SpriteEffect.PositioningStrategy.AccompanyOnX, 0, false, 0)
        {

        }
    }
}
