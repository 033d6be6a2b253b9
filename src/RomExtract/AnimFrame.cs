/*
 * Reads one animation frame record from big-endian ROM data and converts it to gameplay frame
 * data. Read picks a layout from whether a compressed art address was given. With one, the byte
 * after the map address decides between a 6-byte compressed record and a 12-byte uncompressed one.
 * Without one, every record is read as 12 bytes. SourceSizeInBytes reports the record length so
 * Animation.Read can step to the next record.
 */
using System.IO;
using Sor2NewEra.Gameplay;

namespace Sor2NewEra.RomExtract
{
    public class AnimFrame
    {
	    public int delay;
        public long mapAddress;
        public long artAddress;
        public bool isCompressed;

        /// <summary>
        /// Record length: 2 bytes of delay and 4 of map address, plus 6 more bytes in the
        /// uncompressed layout.
        /// </summary>
        public int SourceSizeInBytes => isCompressed ? 6 : 12;

        protected static AnimFrame ReadCompressedOrUncompressedFrame(BinaryReaderBigEndian reader, long address, long compressedArtAddress)
        {
            AnimFrame frame = new AnimFrame();

            reader.BaseStream.Seek(address, SeekOrigin.Begin);
            frame.delay = reader.ReadUInt16();
            frame.mapAddress = reader.ReadInt32();
            if (reader.ReadByte() == 0x95)
            {
                frame.isCompressed = false;
                byte byte0 = reader.ReadByte();
                reader.BaseStream.Position++;
                byte byte1 = reader.ReadByte();
                reader.BaseStream.Position++;
                byte byte2 = reader.ReadByte();
                // The art address is built little-endian from record offsets 7, 9 and 11, then
                // doubled: bytes 0x34, 0x12, 0x01 give 0x011234, then 0x022468.
                frame.artAddress = byte0 + ((byte1 << 8) & 0xFF00) + ((byte2 << 16) & 0xFF0000);
                frame.artAddress *= 2;
            }
            else
            {
                frame.isCompressed = true;
                frame.artAddress = compressedArtAddress;
                // The 0x95 test read one byte past the 6-byte record, so the stream is moved back
                // to the record's end.
                reader.BaseStream.Seek(address + frame.SourceSizeInBytes, SeekOrigin.Begin);
            }
            return frame;
        }

        protected static AnimFrame ReadUncompressedFrame(BinaryReaderBigEndian reader, long address, long uncompressedArtAddress)
        {
            AnimFrame frame = new AnimFrame();
            frame.isCompressed = false;
            reader.BaseStream.Seek(address, SeekOrigin.Begin);
            frame.delay = reader.ReadUInt16();
            frame.mapAddress = reader.ReadInt32();
            reader.BaseStream.Position += 1;
            byte byte0 = reader.ReadByte();
            reader.BaseStream.Position += 1;
            byte byte1 = reader.ReadByte();
            reader.BaseStream.Position += 1;
            byte byte2 = reader.ReadByte();
            // A positive uncompressedArtAddress overrides the per-record art address, but the
            // three address bytes are read either way.
            if (uncompressedArtAddress > 0)
            {
                frame.artAddress = uncompressedArtAddress;
            }
            else
            {
                frame.artAddress = byte0 + ((byte1 << 8) & 0xFF00) + ((byte2 << 16) & 0xFF0000);
                frame.artAddress *= 2;
            }
            return frame;
        }

        public static AnimFrame Read(BinaryReaderBigEndian reader, long address, long compressedArtAddress, long uncompressedArtAddress)
        {
            // A positive compressedArtAddress allows mixed compressed and uncompressed records.
            // Otherwise every record uses the 12-byte layout.
            if (compressedArtAddress > 0)
            {
                return ReadCompressedOrUncompressedFrame(reader, address, compressedArtAddress);
            }
            else
            {
                return ReadUncompressedFrame(reader, address, uncompressedArtAddress);
            }
        }

        /// <summary>
        /// framePointer becomes the imageId and the delay is copied as the duration.
        /// </summary>
        public AnimationFrameData ToAnimationFrameData(int framePointer)
        {
            return new AnimationFrameData()
            {
                imageId = framePointer,
                duration = delay,
            };
        }
    }
}
