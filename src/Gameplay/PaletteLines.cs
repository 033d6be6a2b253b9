/*
 * Keeps a global table of palette textures indexed by line number, given either as a
 * DefaultPaletteLines value or as a plain integer. Setting a line grows the list with empty slots,
 * stores a copy of the texture the first time, and later copies new pixels into that same stored
 * texture. Reading an unset or out-of-range line logs an error and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public static class PaletteLines
    {
        private static readonly List<Texture2D> paletteLines = new();

        public static void ClearPaletteLines()
        {
            paletteLines.Clear();
        }

        public static void SetPaletteLine(DefaultPaletteLines line, Texture2D palette)
        {
            SetPaletteLine((int)line, palette);
        }

        public static void SetPaletteLine(int line, Texture2D palette)
        {
            EnsurePaletteLinesElements(line);

            // The first set stores a copy, so the caller's texture is never kept in the table.
            if(paletteLines[line] == null)
            {
                paletteLines[line] = Texture2DUtilities.Copy(palette);
            }
            else if (paletteLines[line] != palette)
            {
                // Passing the stored texture itself does nothing; any other texture is copied into
                // the existing one, so the stored object stays the same.
                Graphics.CopyTexture(palette, paletteLines[line]);
            }
        }

        public static Texture2D GetPaletteLine(DefaultPaletteLines line) => GetPaletteLine((int)line);

        public static Texture2D GetPaletteLine(int line)
        {
            Texture2D result = null;

            if (line >= 0 && line < paletteLines.Count)
            {
                result = paletteLines[line];
            }

            if (result == null)
            {
                Debug.LogError($"Palette line '{line}' not set");
            }

            return result;
        }

        private static void EnsurePaletteLinesElements(int indexToEnsure)
        {
            // Example: with 2 slots and index 4, it adds null slots 2, 3 and 4.
            for (int i = paletteLines.Count; i <= indexToEnsure; i++)
            {
                paletteLines.Add(null);
            }
        }

        public static DefaultPaletteLines GetPaletteLineForPlayerId(int playerId)
        {
            // Counts on consecutive enum values: player 2 maps to Player1 + 2.
            return (DefaultPaletteLines)(DefaultPaletteLines.Player1 + playerId);
        }
    }
}
