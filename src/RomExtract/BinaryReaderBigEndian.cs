/*
 * Reads integers most-significant byte first by overriding BinaryReader's multi-byte reads. The
 * unsigned reads reinterpret the bits of the signed results.
 */
using System.IO;

namespace Sor2NewEra.RomExtract
{
    public class BinaryReaderBigEndian : BinaryReader
    {
        public BinaryReaderBigEndian(Stream stream) : base(stream)
        {
        }

        public byte ReadUInt8()
        {
            return ReadByte();
        }

        public sbyte ReadInt8()
        {
            return (sbyte) ReadByte();
        }

        public override short ReadInt16()
        {
            byte[] temp = ReadBytes(2);
            // Bytes 0xFF 0xFE give -2 here, and 0xFFFE through ReadUInt16.
            return (short) ((temp[0] << 8) | temp[1]);
        }

        public override int ReadInt32()
        {
            byte[] temp = ReadBytes(4);
            return (temp[0] << 24) | (temp[1] << 16) | (temp[2] << 8) | temp[3];
        }

        public override long ReadInt64()
        {
            byte[] temp = ReadBytes(8);
            // The high half is built as an int and sign-extended to long. The shift by 32 pushes
            // the extended bits out, so only the eight bytes shape the result.
            long high = (temp[0] << 24) | (temp[1] << 16) | (temp[2] << 8) | temp[3];
            uint low = (uint) ((temp[4] << 24) | (temp[5] << 16) | (temp[6] << 8) | temp[7]);
            return (high << 32) | low;
        }

        public override ushort ReadUInt16() { return (ushort) ReadInt16(); }
        public override uint ReadUInt32() { return (uint) ReadInt32(); }
        public override ulong ReadUInt64() { return (ulong) ReadInt64(); }
    }
}
