using Sor2NewEra.RomExtract;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Cycles a range of colours of one of a scene's palettes (water, lights...) by one entry
    /// every few frames.
    /// </summary>
    public class PaletteRotation
    {
        private readonly Texture2D palette;
        private readonly int paletteIndex;
        private readonly int firstColor;
        private readonly int numColors;
        private readonly int delay;
        private int framesLeft;

        /// <summary>
        /// The palette line the scene's palette with this rotation goes to.
        /// </summary>
        public DefaultPaletteLines PaletteLine => DefaultPaletteLines.CompilationPalette1 + paletteIndex;

        private PaletteRotation(Texture2D palette, int paletteIndex, int firstColor, int numColors, int delay)
        {
            this.palette = palette;
            this.paletteIndex = paletteIndex;
            this.firstColor = firstColor;
            this.numColors = numColors;
            this.delay = delay;
            framesLeft = delay;
        }

        /// <summary>
        /// The scene's entry of the rotation table is a 16-bit offset from the entry itself; 0
        /// means the scene has no rotation. The record it points to holds four words: which of
        /// the scene palettes rotates, its first rotating colour, how many colours rotate, and
        /// the frames between steps.
        /// </summary>
        public static PaletteRotation Load(BinaryReaderBigEndian reader, int levelIndex, int sceneIndex, Texture2D[] palettes)
        {
            RomContentPackSetup.PositionStreamOnSceneSpecificData(reader, RomGuide.PaletteRotationIndexAddress, levelIndex, sceneIndex);
            int position = (int)reader.BaseStream.Position;
            int offset = reader.ReadInt16();
            if (offset == 0)
                return null;

            reader.BaseStream.Seek(position + offset, System.IO.SeekOrigin.Begin);
            int paletteIndex = reader.ReadUInt16();
            int firstColor = reader.ReadUInt16();
            int numColors = reader.ReadUInt16();
            int delay = reader.ReadUInt16();

            // The scene's own palette is rotated in place, so it keeps any colour set on it later.
            return new PaletteRotation(palettes[paletteIndex], paletteIndex, firstColor, numColors, delay);
        }

        /// <summary>
        /// Called once per frame; every delay frames the range moves one entry up (the last
        /// colour wraps to the first) and the rotated palette is given out.
        /// </summary>
        public bool TryUpdatedPalette(out Texture2D newPalette)
        {
            newPalette = null;
            if (--framesLeft > 0)
                return false;
            framesLeft = delay;

            Color last = palette.GetPixel(firstColor + numColors - 1, 0);
            for (int i = firstColor + numColors - 1; i > firstColor; i--)
            {
                palette.SetPixel(i, 0, palette.GetPixel(i - 1, 0));
            }
            palette.SetPixel(firstColor, 0, last);
            palette.Apply();

            newPalette = palette;
            return true;
        }
    }
}
