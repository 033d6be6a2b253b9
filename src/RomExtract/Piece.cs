/*
 * Holds a width-by-height grid of tiles stored row by row (index y * width + x) and draws it into
 * a texture in 8-pixel steps. When flipped, it mirrors both the tile order and each tile's own
 * pixels. Read takes consecutive 32-byte tiles but fills the grid column by column.
 */
using UnityEngine;

namespace Sor2NewEra.RomExtract {
    public class Piece {
        public readonly Tile[] tiles;

        private readonly int width;
        public int Width => width;
        public int Height => tiles.Length / width;

        public Piece(int width, int height) {
            tiles = new Tile[width * height];
            this.width = width;
        }

        private void SetTile(int x, int y, Tile tile) {
            var index = y * width + x;
            tiles[index] = tile;
        }

        public Tile GetTile(int x, int y) {
            return tiles[y * width + x];
        }

        public void WriteToTexture2D(Texture2D texture, Vector2Int offset, bool flipX, bool flipY) {
            var height = tiles.Length / width;
            for(int x = 0; x < width; x++) {
                for(int y = 0; y < height; y++) {
                    Vector2Int tileOffset = new Vector2Int(x * 8, y * 8);
                    // Flipping changes which tile fills each slot, and the flag is passed on so
                    // that the tile also mirrors its own pixels.
                    var tile = GetTile(flipX ? width - 1 - x : x, flipY ? height - 1 - y : y);
                    tile.WriteToTexture2D(texture, offset + tileOffset, flipX, flipY);
                }
            }
        }

        public static Piece Read(System.IO.Stream artStream, long artAddress, int width, int height) {
            var artSize = width * height;

            var piece = new Piece(width, height);

            for(int i = 0; i < artSize; i++) {
                var tile = Tile.Read(artStream, artAddress + (i * 32));
                // With height 3, tile i = 4 lands at x = 1, y = 1.
                piece.SetTile(i / height, i % height, tile);
            }

            return piece;
        }
    }
}
