/*
 * Reads one animation's 4-byte hit records into a list ordered last record first.
 */
using System.Collections.Generic;

namespace Sor2NewEra.RomExtract
{
    internal class HitFramesSet
    {
        public readonly List<HitFrame> frames;

        public HitFramesSet(int numFrames)
        {
            frames = new List<HitFrame>(numFrames);
        }

        public static HitFramesSet Read(BinaryReaderBigEndian reader, long address, int numFrames)
        {
            HitFramesSet ret = new HitFramesSet(numFrames);
            // Order is reversed: with 3 frames, list entries 0, 1, 2 come from address+8, +4 and
            // +0.
            for (int i = numFrames - 1; i >= 0; i--)
            {
                var frameAddress = address + (i * 4);
                var frame = HitFrame.Read(reader, frameAddress);
                ret.frames.Add(frame);
            }
            
            return ret;
        }
    }
}
