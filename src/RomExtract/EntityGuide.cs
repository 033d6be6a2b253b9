/*
 * Describes how to load one entity: name, animation count, art location and palette addresses. An
 * art address of -1 means absent, since only positive values count.
 */
namespace Sor2NewEra.RomExtract
{
    public class EntityGuide
    {
        public int[] PaletteAddresses;
        public int NumAnimations;
        public int UncompressedArtAddress;
        public int CompressedArtAddress;
        public string Name;

        public bool IsCompressed => CompressedArtAddress > 0;

        /// <summary>
        /// Calls that pass no palette addresses resolve to this overload, because C# prefers it
        /// over the params form. They get the single palette address 0xA5E0.
        /// </summary>
        public EntityGuide(string name, int numAnimations, int compressedArtAddress = -1, int uncompressedArtAddress = -1) :
            this(name, numAnimations, compressedArtAddress, uncompressedArtAddress, 0xA5E0){}

        public EntityGuide(string name, int numAnimations, int compressedArtAddress = -1, int uncompressedArtAddress = -1, params int[] paletteAddresses)
        {
            Name = name;
            NumAnimations = numAnimations;
            CompressedArtAddress = compressedArtAddress;
            UncompressedArtAddress = uncompressedArtAddress;
            PaletteAddresses = paletteAddresses;
        }
    }

}
