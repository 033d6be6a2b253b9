using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Builds a sprite on first use and can release it again.
    /// </summary>
    public abstract class ASpriteProvider
    {
        protected Sprite sprite;

        /// <summary>
        /// Whether the sprite holds palette indexes that follow a palette line.
        /// </summary>
        public virtual bool UsePaletteLine => false;

        public Sprite GetSprite()
        {
            if (sprite == null)
            {
                Load();
            }
            return sprite;
        }

        /// <summary>
        /// Creates the sprite field.
        /// </summary>
        public abstract void Load();

        public virtual void Unload()
        {
            if (sprite != null)
            {
                Object.Destroy(sprite);
                sprite = null;
            }
        }
    }
}
