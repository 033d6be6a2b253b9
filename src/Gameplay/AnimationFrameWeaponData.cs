using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public class AnimationFrameWeaponData
    {
        /// <summary>
        /// Angle of the held weapon; also the weapon's animation id / 2.
        /// </summary>
        public WeaponAngle direction;

        /// <summary>
        /// Offset of the weapon from the holder, in pixels.
        /// </summary>
        public IntVector2Model position;

        /// <summary>
        /// Whether the weapon is drawn behind the holder.
        /// </summary>
        public bool showBehind;
    }
}
