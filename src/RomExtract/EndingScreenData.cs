/*
 * Holds three ROM addresses for an ending screen (compressed art, plane map and palette), all set
 * through the constructor.
 */
namespace Sor2NewEra.RomExtract
{
        public class EndingScreenData
        {
            public EndingScreenData(int compressedArtAddress, int planeMapAddress, int paletteAddress)
            {
                this.compressedArtAddress = compressedArtAddress;
                this.planeMapAddress = planeMapAddress;
                this.paletteAddress = paletteAddress;
            }

            public int compressedArtAddress;
            public int planeMapAddress;
            public int paletteAddress;
        }
    }
