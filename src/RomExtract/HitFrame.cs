/*
 * Decodes a 4-byte hit record of signed x, signed y, damage and sound bytes, and turns enabled
 * records into hitbox data.
 */
using System.IO;
using UnityEngine;
using Sor2NewEra.Gameplay;

namespace Sor2NewEra.RomExtract
{
    public class HitFrame
    {
        public static HitFrame Read(BinaryReaderBigEndian reader, long address)
        {
            HitFrame ret = new HitFrame();
            
            reader.BaseStream.Seek(address, SeekOrigin.Begin);
            ret.x = reader.ReadInt8();
            ret.y = reader.ReadInt8();
            ret.damage = reader.ReadUInt8();
            // The damage byte's top bit flags knockdown and its low 7 bits are the damage, so 0x8A
            // gives knockdown with 10 damage.
            ret.knockDown = (ret.damage >> 7 & 1) == 1;
            ret.damage = ret.damage & 0x7F;
            ret.sound = reader.ReadUInt8();

            
            // Zero damage marks a frame with no hit.
            ret.enabled = ret.damage > 0;
            return ret;
        }

        /// <summary>
        /// Disabled frames give null. The hitbox width is twice x, and its height is y unchanged.
        /// </summary>
        public HitboxData ToHitboxData()
        {
            if (!enabled)
            {
                return null;
            }

            return new HitboxData()
            {
                hitBox = new IntRect2Model()
                {
                    width = x * 2,
                    height = y
                },
                damage = damage,
                knockDown = knockDown,
                soundId = sound
            };
        }

        public int x;
        public int y;
        public int sound;
        public int damage;
        public bool knockDown;
        public bool enabled;
    }
}
