using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public class ThrowLogicData
    {
        /// <summary>
        /// Ordered by frame; GetOffsetIndexForFrame depends on that order.
        /// </summary>
        public OffsetData[] offsets;

        public IntVector2Model releaseVelocity;

        public int releaseDamage;

        public ThrowLogicData()
        {
        }

        public ThrowLogicData(ThrowLogicData other)
        {
            // The array is shared with the source, not cloned.
            offsets = other.offsets;
            releaseVelocity = other.releaseVelocity;
            releaseDamage = other.releaseDamage;
        }

        /// <summary>
        /// Searches for an offset index starting at a given frame. In case more than one offset would match, returns the one stored in the lowest index.
        /// </summary>
        /// <param name="frame">Frame to search. If no offset range contains it, the last offset is returned.</param>
        /// <returns>The offset's index on the <see cref="offsets"/> array.</returns>
        public int GetOffsetIndexForFrame(int frame)
        {
            // Single grab animations only have a single grab offset, so return it for any frame request.
            if (offsets.Length == 1)
                return 0;

            // As multi-grab animations begin their frame delay count when holding attacks, a frame where
            // the finisher grab attack happens is never actually on the array, so a bit of adjustment is needed.
            frame += 1;

            // Each entry covers the frames from its own frame up to the next entry's frame.
            for (int offsetIndex = 1; offsetIndex < offsets.Length; offsetIndex++)
            {
                OffsetData offset = offsets[offsetIndex - 1];
                OffsetData nextOffset = offsets[offsetIndex];
                if (frame >= offset.frame && frame < nextOffset.frame)
                    return offsetIndex - 1;
            }
            // Frames past the last entry's start, or before the first entry, fall back to the last
            // entry.
            return offsets.Length - 1;
        }
    }
}
