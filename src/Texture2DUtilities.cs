using UnityEngine;

namespace Sor2NewEra
{
    /// <summary>
    /// Utilities class for the Texture2D type.
    /// </summary>
    public static class Texture2DUtilities
    {
        /// <summary>
        /// Create a Texture2D with the given size and format.
        /// </summary>
        /// <param name="width">Width of the texture.</param>
        /// <param name="height">Height of the texture.</param>
        /// <param name="format">Texture format of the texture.</param>
        /// <returns>A texture with the given parameters.</returns>
        public static Texture2D Create(int width = 0, int height = 0, TextureFormat format = TextureFormat.ARGB32)
        {
            // No mipmaps are created, and point filtering keeps pixels sharp when the texture is
            // scaled.
            Texture2D newTexture = new Texture2D(width, height, format, false);
            newTexture.filterMode = FilterMode.Point;
            return newTexture;
        }

        /// <summary>
        /// Create a new, identical Texture copy based on the given texture.
        /// </summary>
        /// <param name="texture">The texture source of the copy.</param>
        /// <returns>A copy of tye given texture.</returns>
        public static Texture2D Copy(Texture2D texture)
        {
            if (texture == null)
            {
                return null;
            }

            // The copy uses the source's size and format, which Graphics.CopyTexture needs to
            // match.
            Texture2D newTexture = Create(texture.width, texture.height, texture.format);
            Graphics.CopyTexture(texture, newTexture);
            return newTexture;
        }

        /// <summary>
        /// Clears all the pixels of a Texture to transparency.
        /// </summary>
        /// <param name="texture">The texture to clear.</param>
        public static void Clear(this Texture2D texture, bool update = false)
        {
            // Reading pixels needs a readable texture; one Color32 per pixel, so 64 by 64 gives
            // 4096 entries.
            Color32[] pixels = texture.GetPixels32();
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color32(0, 0, 0, 0);
            }

            texture.SetPixels32(pixels);

            // Without Apply the cleared pixels stay in CPU memory and are not uploaded to the GPU.
            if (update)
            {
                texture.Apply();
            }
        }
    }
}
