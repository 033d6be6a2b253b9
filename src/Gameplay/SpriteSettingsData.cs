using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Sprite settings of an entity read from a file: one pivot (in pixels) per frame image, and
    /// the scale the images are drawn at.
    /// </summary>
    [Serializable]
    public class SpriteSettingsData
    {
        public Vector2[] pivots;
        public float scale;
    }
}
