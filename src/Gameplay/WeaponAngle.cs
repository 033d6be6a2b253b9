/*
 * Eight weapon directions running counterclockwise, from Up 0 to UpRight 7.
 */
using System;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public enum WeaponAngle
    {
        Up = 0x0,
        UpLeft = 0x1,
        Left = 0x2,
        DownLeft = 0x3,
        Down = 0x4,
        DownRight = 0x5,
        Right = 0x6,
        UpRight = 0x7
    }
}
