/*
 * Pairs a frame with an offset, used by throw logic.
 */
using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public class OffsetData
    {
        public int frame;

        public IntVector2Model offset;
    }
}
