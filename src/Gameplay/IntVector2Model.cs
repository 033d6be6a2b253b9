/*
 * Integer 2D vector used for positions and fixed-point velocities; shifting by 16 converts whole
 * pixels to 16:16 and back.
 */
using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public struct IntVector2Model
    {
        public static readonly IntVector2Model zero;
    
        public int x;
        public int y;

        public IntVector2Model(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
        
        /// <summary>
        /// Works on a by-value copy of a, so operands are never modified; (3, -2) &lt;&lt; 16 gives
        /// (196608, -131072).
        /// </summary>
        public static IntVector2Model operator <<(IntVector2Model a, int bits)
        {
            a.x <<= bits;
            a.y <<= bits;
            return a;
        }
        
        /// <summary>
        /// Right shift on int is arithmetic, so negative components round toward minus infinity: -3
        /// &gt;&gt; 1 is -2.
        /// </summary>
        public static IntVector2Model operator >>(IntVector2Model a, int bits)
        {
            a.x >>= bits;
            a.y >>= bits;
            return a;
        }
        
        public static IntVector2Model operator +(IntVector2Model a, IntVector2Model b)
        {
            a.x += b.x;
            a.y += b.y;
            return a;
        }
    
        public static IntVector2Model operator -(IntVector2Model a, IntVector2Model b)
        {
            a.x -= b.x;
            a.y -= b.y;
            return a;
        }
    }
}
