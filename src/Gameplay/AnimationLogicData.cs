/*
 * Stores one animation's length, hitboxes and throw data, and finds which hitbox is active on a
 * given frame, starting from an index hint.
 */
using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public class AnimationLogicData
    {
        /// <summary>
        /// Animation's frame duration.
        /// </summary>
        public int duration;

        /// <summary>
        /// Hit-boxes for this animation.
        /// </summary>
        public HitboxData[] hitboxes;

        public ThrowLogicData throwLogic;
        /// <summary>
        /// Searches from the hint to the end, then wraps from zero up to the hint; each pass stops
        /// at the first hitbox starting after the frame, so it relies on hitboxes ordered by start
        /// frame. E.g. hitboxes at frame 2 (duration 3) and frame 8 (duration 2): frame 4 returns
        /// 0, frame 6 returns -1.
        /// </summary>
        public int GetHitBoxIndexForFrame(int frame, int lastRetrievedHitBoxIndex)
        {
            if (lastRetrievedHitBoxIndex < 0 || lastRetrievedHitBoxIndex >= hitboxes.Length)
                lastRetrievedHitBoxIndex = 0;

            for (int index = lastRetrievedHitBoxIndex; index < hitboxes.Length; index++)
            {
                var hitBox = hitboxes[index];
                if (frame < hitBox.frame)
                    break;
                if (frame < hitBox.frame + hitBox.duration)
                    return index;
            }
            for (int index = 0; index < lastRetrievedHitBoxIndex; index++)
            {
                var hitBox = hitboxes[index];
                if (frame < hitBox.frame)
                    break;
                if (frame < hitBox.frame + hitBox.duration)
                    return index;
            }
            return -1;
        }
    }
}
