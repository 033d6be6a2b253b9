/*
 * Reads one animation's weapon records, spaced 4 bytes apart, into a list ordered last record
 * first.
 */
using System.Collections.Generic;

namespace Sor2NewEra.RomExtract
{
    internal class WeaponFramesSet
    {
        public List<WeaponFrame> frames;

        public WeaponFramesSet(int numFrames)
        {
            frames = new List<WeaponFrame>(numFrames);
        }

        public static WeaponFramesSet Read(BinaryReaderBigEndian reader, long address, int numFrames)
        {
            WeaponFramesSet ret = new WeaponFramesSet(numFrames);
            // With 3 frames, list entries 0, 1, 2 come from address+8, +4 and +0. WeaponFrame.Read
            // uses 3 bytes of each 4-byte slot.
            for (int i = numFrames - 1; i >= 0; i--)
            {
                var frameAddress = address + (i * 4);
                var frame = WeaponFrame.Read(reader, frameAddress);
                ret.frames.Add(frame);
            }
            
            return ret;
        }
    }
}
