namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Animation id ranges shared by every entity. Ids are doubled (the low bit is the facing).
    /// </summary>
    public static class EntityAnimationsData
    {
        /// <summary>
        /// The ROM's characters have at most 50 animations (ids 0 to 99). The two animations a
        /// pack may add after them, spawning and dying effects, take ids 100 to 103.
        /// </summary>
        public const int FirstExtraEffectAnimationIndex = 100;
        public const int LastExtraEffectAnimationIndex = 103;
    }
}
