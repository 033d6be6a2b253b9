using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public class AnimationFrameData
    {
        /// <summary>
        /// Ticks the frame is shown.
        /// </summary>
        public int duration;

        /// <summary>
        /// Index into the entity's sprite frames; -1 shows nothing.
        /// </summary>
        public int imageId;

        /// <summary>
        /// Where a held weapon goes on this frame; null when the frame has none.
        /// </summary>
        public AnimationFrameWeaponData weapon;
    }
}
