using System;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Frames played one after another, each for its duration in ticks. Frame progress counts
    /// ticks from the start of the animation.
    /// </summary>
    [Serializable]
    public class AnimationData
    {
        public AnimationFrameData[] frames;

        /// <summary>
        /// The tick at which each frame starts, e.g. durations 4, 6, 2 give 0, 4, 10.
        /// </summary>
        [NonSerialized]
        private int[] initialFrames;
        [NonSerialized]
        private int totalFrames;

        /// <summary>
        /// Sum of all frame durations.
        /// </summary>
        public int TotalFrames => totalFrames;

        /// <summary>
        /// Must run again whenever a duration changes.
        /// </summary>
        public void PrecomputeInitialFrames()
        {
            initialFrames = new int[frames.Length];
            totalFrames = 0;
            for (int i = 0; i < frames.Length; i++)
            {
                initialFrames[i] = totalFrames;
                totalFrames += frames[i].duration;
            }
        }

        /// <summary>
        /// The last frame starting at or before the progress: progress past the end stays on the
        /// last frame, and a negative one on the first.
        /// </summary>
        internal int GetFrameIndex(int frameProgress)
        {
            int index = 0;
            while (index + 1 < initialFrames.Length && initialFrames[index + 1] <= frameProgress)
            {
                index++;
            }
            return index;
        }
    }
}
