/*
 * Loads a sprite from an image file on disk when Load is called, falls back to Unity's built-in
 * red texture if reading or decoding fails, and destroys the texture it created on Unload.
 */
using System.IO;
using Sor2NewEra.Menu;
using UnityEngine;
namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Provides settings to load a sprite from a local image file.
    /// </summary>
    public class LocalSpriteProvider : ASpriteProvider
    {
        /// <summary>
        /// File path of the sprite.
        /// </summary>
        private readonly string filePath;
        /// <summary>
        /// Pivot of the sprite.
        /// </summary>
        private readonly Vector2 pivotInPixels;
        /// <summary>
        /// Pixels-per-unit ratio of the sprite.
        /// </summary>
        private readonly float pixelsPerUnit;

        private Texture2D texture;

        /// <summary>
        /// Only stores the settings; no file is read until Load is called.
        /// </summary>
        public LocalSpriteProvider(string filePath, Vector2 pivotInPixels = default, float pixelsPerUnit = 100, bool preload = false)
        {
            this.filePath = filePath;
            this.pivotInPixels = pivotInPixels;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public override void Load()
        {
            try
            {
                var bytes = File.ReadAllBytes(filePath);
                // The texture starts at zero size, and LoadImage resizes it to the decoded image's
                // dimensions.
                texture = Texture2DUtilities.Create(0, 0, TextureFormat.ARGB32);
                texture.LoadImage(bytes);
            }
            catch (System.Exception error)
            {
                ErrorDisplayBehaviour.LogError($"Failed to load texture from '{filePath}'", error);
                // The shared red texture lets the sprite still be built below when loading fails.
                texture = Texture2D.redTexture;
            }
            // Converts the pivot from pixels to the 0–1 range Sprite.Create expects, e.g. pivot
            // (32, 0) on a 64×64 image gives (0.5, 0).
            Vector2 normalizedPivot = new(pivotInPixels.x / texture.width, pivotInPixels.y / texture.height);
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), normalizedPivot, pixelsPerUnit);
        }

        public override void Unload()
        {
            // The red fallback is a built-in texture this provider does not own, so it is never
            // destroyed here.
            if (texture != null && texture != Texture2D.redTexture)
            {
                Object.Destroy(texture);
                texture = null;
            }
            base.Unload();
        }
    }
}
