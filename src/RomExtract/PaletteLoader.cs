/*
 * Builds 16-by-1 ARGB32 palette textures, either from sixteen big-endian two-byte colors at an
 * address or from a Color array, and gives entry 0 alpha 0 in both cases. ToColor decodes each
 * two-byte value with red in bits 0-3, green in bits 4-7 and blue in bits 8-11. Each channel value
 * of 0-15 is scaled by 17 to 0-255, then snapped by CorrectValue to one of eight levels.
 */
using UnityEngine;

namespace Sor2NewEra.RomExtract {
    public static class PaletteLoader {
        public static Texture2D Load(BinaryReaderBigEndian reader, long address) {
            var texture = Texture2DUtilities.Create(16, 1, TextureFormat.ARGB32);

            reader.BaseStream.Seek(address, System.IO.SeekOrigin.Begin);
            for(int i = 0; i < 16; i++) {
                short gensColor = reader.ReadInt16();
                texture.SetPixel(i, 0, ToColor(gensColor)); ;
            }

            var color = texture.GetPixel(0, 0);
            color.a = 0; //Make backgroud transparent
            texture.SetPixel(0, 0, color);

            // Apply uploads the SetPixel changes; without it the GPU copy keeps the old pixels.
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// Reads only colors[0] to colors[15], so the array needs at least 16 entries.
        /// </summary>
        public static Texture2D Create(Color[] colors) {
            var texture = Texture2DUtilities.Create(16, 1, TextureFormat.ARGB32);

            for(int i = 0; i < 16; i++) {
                texture.SetPixel(i, 0, colors[i]);
            }

            var color = texture.GetPixel(0, 0);
            color.a = 0; //Make backgroud transparent
            texture.SetPixel(0, 0, color);

            texture.Apply();
            return texture;
        }

        public static void SetBackgroundColor(Texture2D texture, Color firstColor) {
            firstColor.a = 0;
            texture.SetPixel(0, 0, firstColor);
            texture.Apply();
        }

        /// <summary>
        /// Each pair of neighbouring inputs shares one level: nibble 4 gives 68 and nibble 5 gives
        /// 85, and both become 74. ToColor only passes multiples of 17 up to 255, and each of those
        /// has a case, so ToColor never reaches the default.
        /// </summary>
        private static int CorrectValue(int value) {
            switch(value) {
                case 0: return 0;
                case 17: return 0;
                case 34: return 32;
                case 51: return 32;
                case 68: return 74;
                case 85: return 74;
                case 102: return 106;
                case 119: return 106;
                case 136: return 148;
                case 153: return 148;
                case 170: return 189;
                case 187: return 189;
                case 204: return 222;
                case 221: return 222;
                case 238: return 255;
                case 255: return 255;
                default: return 0;
            }
        }

        private static int HexColorToValue(int val) {
            return val * 17;
        }

        public static Color ToColor(short gensColor) {
            var r = gensColor & 0xF;
            var g = (gensColor >> 4) & 0xF;
            var b = (gensColor >> 8) & 0xF;

            r = CorrectValue(HexColorToValue(r));
            g = CorrectValue(HexColorToValue(g));
            b = CorrectValue(HexColorToValue(b));

            return new Color(r / 255f, g / 255f, b / 255f);
        }
    }
}
