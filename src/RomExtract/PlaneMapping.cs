/*
 * Unpacks a 16-bit mapping word into priority (bit 15), palette line (bits 13-14), vertical flip
 * (bit 12), horizontal flip (bit 11) and an 11-bit index. For example, 0x9805 gives priority set,
 * palette 0, both flips and index 5. ReadOneByte fills only the index.
 */
using UnityEngine;

//Note: this may or may not be exclusively for sprites
namespace Sor2NewEra.RomExtract {
    public class PlaneMapping {
        public bool flipX;
        public bool flipY;
        public bool priorityFlag;
        public int paletteLine;
        public int spriteIndex;

        public static PlaneMapping ReadTwoBytes(BinaryReaderBigEndian reader) {
            var map = new PlaneMapping();
            var number = reader.ReadInt16();
            // The signed value is sign-extended when shifted, but the mask after each shift keeps
            // only the wanted bits.
            map.priorityFlag = ((number >> 15) & 1) == 1;
            map.paletteLine = ((number >> 13) & 3);
            map.flipY = ((number >> 12) & 1) == 1;
            map.flipX = ((number >> 11) & 1) == 1;
            map.spriteIndex = ((number >> 0) & 0x7FF);
            return map;
        }

        public static PlaneMapping ReadOneByte(BinaryReaderBigEndian reader) {
            var map = new PlaneMapping();
            map.spriteIndex = reader.ReadUInt8();
            return map;
        }
    }
}
