using System;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// All the animations of an entity, indexed by animation id / 2.
    /// </summary>
    [Serializable]
    public class AnimationsSetData
    {
        public AnimationData[] animations;

        public void PrecomputeInitialFramesOnAllAnimations()
        {
            foreach (AnimationData animation in animations)
            {
                animation?.PrecomputeInitialFrames();
            }
        }
    }
}
