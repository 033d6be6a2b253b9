/*
 * Cuts a texture laid out as a row of 10-pixel-wide cells into one sprite per cell. Each sprite is
 * the 8 by 8 square at (i * 10 + 1, 1), which leaves out the cell's one-pixel border. The
 * finalizer destroys those sprites.
 */
using UnityEngine;

namespace Sor2NewEra.RomExtract {
    public class RomTiledTexture2D {
        public readonly Texture2D texture;
        /// <summary>
        /// Rounds down: a 95-pixel-wide texture gives 9 tiles.
        /// </summary>
        public int NumTiles => texture.width / 10;
        private readonly UnityEngine.Sprite[] sprites;

        public RomTiledTexture2D(Texture2D texture) {
            this.texture = texture;

            sprites = new UnityEngine.Sprite[NumTiles];
            for(int i = 0; i < NumTiles; i++) {
                sprites[i] = UnityEngine.Sprite.Create(texture, new Rect(i * 10 + 1, 1, 8, 8), new Vector2(0.5f, 0.5f), 100);
            }
        }

        ~RomTiledTexture2D() {
            for(int i = 0; i < NumTiles; i++) {
                Object.Destroy(sprites[i]);
            }
        }

        public UnityEngine.Sprite GetSprite(int index) {
            return sprites[index];
        }
    }
}
