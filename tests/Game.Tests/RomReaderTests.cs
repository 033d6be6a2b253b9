using System.IO;
using System.Text;
using Sor2NewEra.RomExtract;
using UnityEngine;
using Xunit;

namespace Sor2NewEra.Tests
{
    /// <summary>
    /// The ROM readers, each checked against bytes the test wrote.
    /// </summary>
    public class RomReaderTests
    {
        private static BinaryReaderBigEndian Reader(byte[] bytes) => new BinaryReaderBigEndian(new MemoryStream(bytes));

        // Palette-index textures keep the index in red, as index / 15.
        private static int Index(Texture2D texture, int x, int y) => Mathf.RoundToInt(texture.GetPixel(x, y).r * 15);

        [Fact]
        public void PaletteLoaderReadsSixteenColourWordsWithEntryZeroTransparent()
        {
            byte[] rom = new byte[0x40];
            short[] words = { 0x0EEE, 0x000E, 0x00E0, 0x0E00, 0x0137, 0x1FFF };
            for (int i = 0; i < words.Length; i++)
            {
                rom[0x20 + i * 2] = (byte)(words[i] >> 8);
                rom[0x20 + i * 2 + 1] = (byte)words[i];
            }

            Texture2D palette = PaletteLoader.Load(Reader(rom), 0x20);

            int[] Rgba(int i)
            {
                Color32 c = palette.GetPixel(i, 0);
                return new int[] { c.r, c.g, c.b, c.a };
            }
            Assert.Equal((16, 1), (palette.width, palette.height));
            Assert.Equal(new[] { 255, 255, 255, 0 }, Rgba(0));
            Assert.Equal(new[] { 255, 0, 0, 255 }, Rgba(1));
            Assert.Equal(new[] { 0, 255, 0, 255 }, Rgba(2));
            Assert.Equal(new[] { 0, 0, 255, 255 }, Rgba(3));
            // The lowest bit of each nibble makes no difference: 7, 3, 1 read as 6, 2, 0.
            Assert.Equal(new[] { 106, 32, 0, 255 }, Rgba(4));
            // The top nibble is ignored.
            Assert.Equal(new[] { 255, 255, 255, 255 }, Rgba(5));
            Assert.Equal(new[] { 0, 0, 0, 255 }, Rgba(6));
        }

        [Fact]
        public void TileReadsTwoPixelsPerByteAndLeavesIndexZeroTransparent()
        {
            byte[] art = new byte[4 + 32];
            art[4] = 0x12;
            art[4 + 3] = 0x3F;
            art[4 + 31] = 0x0A;
            var stream = new MemoryStream(art);

            Tile tile = Tile.Read(stream, 4);

            Assert.Equal(36, stream.Position);
            var texture = new Texture2D(8, 8, TextureFormat.R8, false);
            texture.SetPixels32(Enumerable(64, new Color32(9 * 17, 0, 0, 255)));
            tile.WriteToTexture2D(texture, Vector2Int.zero, false, true);
            // Upright: the first stored row is the top one, the left pixel the high nibble.
            Assert.Equal(new[] { 1, 2, 9, 9, 9, 9, 3, 15 }, Row(texture, 7));
            Assert.Equal(new[] { 9, 9, 9, 9, 9, 9, 9, 10 }, Row(texture, 0));
        }

        [Fact]
        public void ArtDecompressorRunsLiteralFillAndBackReferenceCommands()
        {
            byte[] data =
            {
                0x03, (byte)'A', (byte)'B', (byte)'C', // 3 literal bytes
                0x41, (byte)'x',                       // 5 copies of x
                0x80, 0x08,                            // 4 bytes from 8 back
                0x62,                                  // 2 more from where that copy stopped
                0x20, 0x02, (byte)'P', (byte)'Q',      // long literal run of 2
                0x50, 0x01, (byte)'z',                 // long fill: 1 + 4 copies of z
            };
            byte[] rom = new byte[3 + 2 + data.Length];
            // The length word (low byte first) holds the offset of the block's last byte.
            int length = 2 + data.Length - 1;
            rom[3] = (byte)length;
            rom[4] = (byte)(length >> 8);
            data.CopyTo(rom, 5);

            Stream output = ArtDecompressor.Run(new MemoryStream(rom), 3);

            Assert.Equal("ABCxxxxxABCxxxPQzzzzz", Encoding.ASCII.GetString(((MemoryStream)output).ToArray()));
            Assert.Equal(0, output.Position);
        }

        [Fact]
        public void SpriteMappingPlacesItsPiecesAroundTheOrigin()
        {
            byte[] map =
            {
                0x00, 0x02,
                // 2x1 tiles at (-8, -16), mirrored, from tile 1
                0x00, 0xF8, 0xF0, 0x04, 0x08, 0x01,
                // 1x1 tile at (0, -8), from tile 0
                0x00, 0x00, 0xF8, 0x00, 0x00, 0x00,
            };
            byte[] rom = new byte[0x10 + map.Length];
            map.CopyTo(rom, 0x10);
            byte[] art = new byte[0x40 + 3 * 32];
            for (int i = 0; i < 32; i++)
            {
                art[0x40 + i] = 0x22;
                art[0x40 + 32 + i] = 0x33;
                // Tile 2: its left pixel column is 5, the rest 4.
                art[0x40 + 64 + i] = (byte)(i % 4 == 0 ? 0x54 : 0x44);
            }

            var sprite = RomExtract.Sprite.Read(Reader(rom), 0x10, new MemoryStream(art), 0x40);
            Texture2D texture = sprite.CreateTexture();

            Assert.Equal(new Vector2Int(8, 0), sprite.Pivot);
            Assert.Equal((16, 16), (texture.width, texture.height));
            // Top half: the mirrored piece, its second tile (tile 2) on the left, turned round.
            Assert.Equal(new[] { 4, 4, 4, 4, 4, 4, 4, 5, 3, 3, 3, 3, 3, 3, 3, 3 }, Row(texture, 15));
            Assert.Equal(Row(texture, 15), Row(texture, 8));
            // Bottom half: the second piece right of the origin, nothing left of it.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2 }, Row(texture, 0));
        }

        private static int[] Row(Texture2D texture, int y)
        {
            int[] row = new int[texture.width];
            for (int x = 0; x < row.Length; x++)
            {
                row[x] = Index(texture, x, y);
            }
            return row;
        }

        private static Color32[] Enumerable(int count, Color32 value)
        {
            Color32[] colors = new Color32[count];
            System.Array.Fill(colors, value);
            return colors;
        }
    }
}
