/*
 * Reads an animation stored as a 16-bit frame count followed by that many frame records packed
 * back to back, and gives indexed access to the frames.
 */
using System.Collections.Generic;
using System.IO;

namespace Sor2NewEra.RomExtract
{
    public class Animation
    {
        private readonly List<AnimFrame> frames;

        public int Count => frames.Count;

        public Animation(int numFrames)
        {
            frames = new List<AnimFrame>(numFrames);
        }

        public AnimFrame GetFrame(int index)
        {
            return frames[index];
        }

        public static Animation Read(BinaryReaderBigEndian reader, long address, long compressedArtAddress, long uncompressedArtAddress)
        {
            reader.BaseStream.Seek(address, SeekOrigin.Begin);
            int numFrames = reader.ReadUInt16();
            Animation ret = new Animation(numFrames);
            int frameAddressOffset = 0;
            for (int i = 0; i < numFrames; i++)
            {
                // Records differ in size, so each one starts where the previous ended. For a
                // compressed frame followed by an uncompressed one, the records sit at address+2
                // and address+8, and the next starts at address+20.
                AnimFrame frame = AnimFrame.Read(reader, address + 2 + frameAddressOffset, compressedArtAddress, uncompressedArtAddress);
                frameAddressOffset += frame.SourceSizeInBytes;
                ret.frames.Add(frame);
            }

            return ret;
        }
    }
}
