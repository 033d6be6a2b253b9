using System.IO;
using UnityEngine;

namespace Sor2NewEra.RomExtract {
    /// <summary>
    /// An 8x8 tile of 4-bit palette indexes. The art takes 32 bytes, row by row from the top,
    /// two pixels per byte with the left pixel in the high nibble.
    /// </summary>
    public class Tile {
        /// <summary>
        /// Palette indexes, row by row from the top: pixel (x, y) is at y * 8 + x.
        /// </summary>
        private readonly byte[] pixels = new byte[64];

        /// <summary>
        /// Reads from the stream's current position and leaves it just after the tile.
        /// </summary>
        public static Tile Read(Stream artStream) {
            var tile = new Tile();
            for(int i = 0; i < 32; i++) {
                int value = artStream.ReadByte();
                tile.pixels[i * 2] = (byte)((value >> 4) & 0xF);
                tile.pixels[i * 2 + 1] = (byte)(value & 0xF);
            }
            return tile;
        }

        public static Tile Read(Stream artStream, long address) {
            artStream.Seek(address, SeekOrigin.Begin);
            return Read(artStream);
        }

        public void WriteToTexture2D(Texture2D texture, Vector2Int offset) {
            WriteToTexture2D(texture, offset, false, false);
        }

        /// <summary>
        /// Rows go up the texture in the order they are stored, as Piece lays out its tile rows,
        /// so an unflipped tile comes out upside down in texture space; flipY turns it upright.
        /// Index 0 is transparent and leaves the texture as it is, so overlapping pieces keep
        /// what is under them.
        /// </summary>
        public void WriteToTexture2D(Texture2D texture, Vector2Int offset, bool flipX, bool flipY) {
            for(int y = 0; y < 8; y++) {
                for(int x = 0; x < 8; x++) {
                    int index = pixels[y * 8 + x];
                    if(index == 0)
                        continue;
                    texture.SetPixel(offset.x + (flipX ? 7 - x : x), offset.y + (flipY ? 7 - y : y), ToColor(index));
                }
            }
        }

        /// <summary>
        /// Writes the tile upright into cell tileIndex of a one-row strip of 10x10 cells, inside
        /// the cell's 1-pixel border (see RomTiledTexture2D).
        /// </summary>
        public void WriteToTexture2DSimplified(Texture2D texture, int tileIndex) {
            int left = tileIndex * 10 + 1;
            for(int y = 0; y < 8; y++) {
                for(int x = 0; x < 8; x++) {
                    texture.SetPixel(left + x, 1 + 7 - y, ToColor(pixels[y * 8 + x]));
                }
            }
        }

        /// <summary>
        /// The index goes in the red channel, scaled like a colour nibble (index * 17 / 255), for
        /// the palette material to look up.
        /// </summary>
        private static Color ToColor(int index) {
            return new Color(index / 15f, 0, 0, 1);
        }
    }
}
