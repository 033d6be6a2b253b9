/*
 * Decodes a weapon placement record of signed x, y and angle bytes into frame weapon data, or null
 * when the weapon is disabled.
 */
using System.IO;
using Sor2NewEra.Gameplay;

namespace Sor2NewEra.RomExtract
{
    public class WeaponFrame
    {
        public static WeaponFrame Read(BinaryReaderBigEndian reader, long address)
        {
            WeaponFrame ret = new WeaponFrame();
            
            reader.BaseStream.Seek(address, SeekOrigin.Begin);
            ret.x = reader.ReadInt8();
            ret.y = reader.ReadInt8();
            ret.angle = reader.ReadInt8();
            // A negative angle byte disables the weapon and resets the angle to 0. Values above 7
            // draw the weapon behind and wrap, so 10 gives angle 2 shown behind.
            ret.isEnabled = ret.angle >= 0;
            ret.showBehind = ret.angle > 7;
            ret.angle %= 8;
            if (!ret.isEnabled)
            {
	            ret.angle = 0;
            }

            return ret;
        }

        public AnimationFrameWeaponData ToAnimationFrameWeaponData()
        {
	        if (!isEnabled)
	        {
		        return null;
	        }

	        return new AnimationFrameWeaponData()
	        {
		        position = new IntVector2Model(x, y),
		        direction = (WeaponAngle) angle,
		        showBehind = showBehind,
	        };
        }

        public int x;
        public int y;
        public int angle;
        public bool showBehind;
        public bool isEnabled;
    }
}
