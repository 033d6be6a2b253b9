using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public class HitboxData
    {
        /// <summary>
        /// Frame index when the hit box will show up.
        /// </summary>
        public int frame;

        /// <summary>
        /// Duration in frames of this hit box.
        /// </summary>
        public int duration;

        /// <summary>
        /// Amount of damage it deals.
        /// </summary>
        public int damage;

        /// <summary>
        /// Whether a hit makes the target knockDown.
        /// </summary>
        public bool knockDown;

        /// <summary>
        /// Id of the sound to be played when this hits someone.
        /// </summary>
        public int soundId;

        /// <summary>
        /// Whether the hit makes the target try to move behind the attacker.
        /// </summary>
        public bool hitBackwards;

        /// <summary>
        /// The other fields share this box, and the copy constructor copies it by assignment.
        /// </summary>
        public IntRect2Model hitBox;

        public HitboxData()
        {
        }

        /// <summary>
        /// Copies field by field; hitBox is assigned, not deep-copied.
        /// </summary>
        public HitboxData(HitboxData other)
        {
            frame = other.frame;
            duration = other.duration;
            damage = other.damage;
            knockDown = other.knockDown;
            soundId = other.soundId;
            hitBackwards = other.hitBackwards;
            hitBox = other.hitBox;
        }
    }
}
