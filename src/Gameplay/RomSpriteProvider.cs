/*
 * Wraps a texture decoded from ROM art as a sprite, using a pivot given in pixels and Unity's
 * default pixels-per-unit. On load it records the sprite's triangles and its vertices converted
 * into pixel coordinates.
 */
using UnityEngine;
using Sor2NewEra.RomExtract;
using Object = UnityEngine.Object;
using Sprite = UnityEngine.Sprite;
namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Provides settings to generate a sprite from a texture extracted from the ROM.
    /// </summary>
    public class RomSpriteProvider : ASpriteProvider
    {
        /// <summary>
        /// Texture for the sprite.
        /// </summary>
        private readonly Texture2D texture;

        /// <summary>
        /// Pivot of the sprite.
        /// </summary>
        private readonly Vector2 pivotInPixels;

        private Vector2[] originalVertexes;
        private ushort[] originalTriangles;
        private bool garbledGraphics;

        public override bool UsePaletteLine => true;

        /// <summary>
        /// The texture is built at construction, before Load is ever called.
        /// </summary>
        public RomSpriteProvider(RomExtract.Sprite romSprite)
        {
            texture = romSprite.CreateTexture();
            pivotInPixels = romSprite.Pivot;
        }

        public RomSpriteProvider(Texture2D texture, Vector2Int pivotInPixels)
        {
            this.texture = texture;
            this.pivotInPixels = pivotInPixels;
        }

        public override void Load()
        {
            // No pixels-per-unit argument is passed, so Sprite.Create uses its default of 100.
            Vector2 normalizedPivot = new(pivotInPixels.x / texture.width, pivotInPixels.y / texture.height);
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), normalizedPivot);
            originalTriangles = sprite.triangles;
            originalVertexes = GetSpriteVertexes();
        }

        private Vector2[] GetSpriteVertexes()
        {
            Vector2[] vertexes = sprite.vertices;
            for (int index = 0; index < vertexes.Length; index++)
            {
                // Converts each vertex from local units back to pixels by multiplying by pixels
                // per unit, adding the pixel pivot, then clamping into the sprite rect. E.g. at
                // 100 ppu with pivot (4, 4), vertex (-0.04, -0.04) becomes (0, 0).
                vertexes[index] = vertexes[index] * sprite.pixelsPerUnit + sprite.pivot;
                vertexes[index].x = Mathf.Clamp(vertexes[index].x, sprite.rect.xMin, sprite.rect.xMax);
                vertexes[index].y = Mathf.Clamp(vertexes[index].y, sprite.rect.yMin, sprite.rect.yMax);
            }
            return vertexes;
        }
    }
}
