using System;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    ///     Physics collision boxes
    /// </summary>
    [Serializable]
    public struct BoundingBox
    {
        // Range of space being covered
        public IntRect2Model rect;

        // Relative depth layer
        public int depth;
    }
}
