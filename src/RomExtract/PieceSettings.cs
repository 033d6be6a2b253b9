/*
 * Reads one piece entry: it skips a byte, reads signed x and y, unpacks a size byte, then reads a
 * two-byte plane mapping.
 */
namespace Sor2NewEra.RomExtract
{
    public class PieceSettings
    {
        public int x;
        public int y;
        public int width;
        public int height;
        public PlaneMapping planeMap;

        public static PieceSettings Read(BinaryReaderBigEndian reader)
        {
            var settings = new PieceSettings();
            reader.BaseStream.Position++;
            settings.x = reader.ReadInt8();
            settings.y = reader.ReadInt8();
            var size = reader.ReadByte();
            // Bits 2-3 give the width and bits 0-1 the height, each kept as stored (0 to 3): a
            // size of 0x0E gives width 3 and height 2.
            settings.width = ((size >> 2) & 3);
            settings.height = ((size >> 0) & 3);
            settings.planeMap = PlaneMapping.ReadTwoBytes(reader);
            return settings;
        }
    }
}
