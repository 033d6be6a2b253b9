/*
 * Loads one character's animations, per-frame hit data and per-frame weapon data from ROM tables,
 * then converts them into gameplay animation, hitbox, throw and sprite data. Read fills the three
 * lists that GetAnimation, GetHitFrame, GetWeaponFrame and ToData consult, so it comes first. Hit
 * data starts at animation FirstAnimationWithHitsData, so hit lookups subtract that index. ToData
 * walks every frame, shares one sprite provider among frames with the same map address, and sums
 * delays into frame start times. It also adds throw offsets and release values read from fixed
 * table addresses for listed character and animation pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sor2NewEra.Gameplay;
using UnityEngine;

namespace Sor2NewEra.RomExtract
{
    public class Character
    {
        private List<Animation> animations;
        /// <summary>
        /// Entry k belongs to animation k + FirstAnimationWithHitsData. An entry with no frames
        /// marks an animation without hit data.
        /// </summary>
        private List<HitFramesSet> animHits;
        /// <summary>
        /// Holds one entry per animation, indexed by animation id. Empty sets mark animations
        /// without weapon data.
        /// </summary>
        private List<WeaponFramesSet> animWeapons;
        /// <summary>
        /// Animations before this index have no hit table entries. The field is public, static and
        /// writable, so changing it shifts every hit lookup and the hit table read.
        /// </summary>
        public static int FirstAnimationWithHitsData = 24;

        public Character(int numAnimations)
        {
            this.animations = new List<Animation>(numAnimations);
            // Sets capacity only. Math.Max keeps it non-negative when there are fewer than 24
            // animations.
            int numHitAnimations = Math.Max(numAnimations - FirstAnimationWithHitsData, 0);
            this.animHits = new List<HitFramesSet>(numHitAnimations);
            this.animWeapons = new List<WeaponFramesSet>(numAnimations);
        }

        public Animation GetAnimation(int index)
        {
            return animations[index];
        }
        
        public AnimFrame GetAnimFrame(int animId, int frameId)
        {
            return animations[animId].GetFrame(frameId);
        }
        
        public HitFrame GetHitFrame(int animId, int frameId)
        {
            // Animation 30 maps to hit set 6. Animations below 24, animations past the loaded sets
            // and frames past a set's length give null instead of throwing.
            if (animId < FirstAnimationWithHitsData || animId - FirstAnimationWithHitsData >= animHits.Count)
            {
                return null;
            }
            HitFramesSet hitsSet = animHits[animId - FirstAnimationWithHitsData];
            if (hitsSet == null)
            {
                return null;
            }
            List<HitFrame> list = hitsSet.frames;
            if (list == null || list.Count <= frameId)
            {
                return null;
            }
            return list[frameId];
        }
        
        public WeaponFrame GetWeaponFrame(int animId, int frameId)
        {
            // Animations or frames with no loaded weapon data give null instead of throwing.
            if (animId >= animWeapons.Count)
            {
                return null;
            }
            WeaponFramesSet weaponsSet = animWeapons[animId];
            if (weaponsSet == null)
            {
                return null;
            }
            List<WeaponFrame> list = weaponsSet.frames;
            if (list == null || frameId >= list.Count)
            {
                return null;
            }
            return list[frameId];
        }

        public int GetNumAnimations()
        {
            return animations.Count;
        }

        public static Character Read(BinaryReaderBigEndian reader, long animListAddress, long hitsListAddress, long weaponsListAddress, int charId, int animationsCount, long compressedArtAddress, long uncompressedArtAddress)
        {
            Character ret = new Character(animationsCount);
            
            // Each character has a 4-byte absolute pointer to its animation offset table.
            reader.BaseStream.Seek(animListAddress + (charId * 4), SeekOrigin.Begin);
            var animOrderAddress = reader.ReadUInt32();
            for (int i = 0; i < animationsCount; i++)
            {
                // Each entry is a signed 16-bit offset relative to the entry itself. With the
                // table at 0x1000, entry 3 sits at 0x1006, and an offset of 0x120 puts the
                // animation at 0x1126.
                var animAddress = animOrderAddress + (i * 2);
                reader.BaseStream.Seek(animAddress, SeekOrigin.Begin);
                var animOffsetFromStart = reader.ReadInt16();
                animAddress += animOffsetFromStart;
                Animation anim = Animation.Read(reader, animAddress, compressedArtAddress, uncompressedArtAddress);
                ret.animations.Add(anim);
            }
            
            // Characters from 0x1E on get animations only. Their hit and weapon lists stay empty,
            // so GetHitFrame and GetWeaponFrame return null for them.
            if (charId >= 0x1E)
            {
                return ret;
            }

            reader.BaseStream.Seek(hitsListAddress + charId * 2, SeekOrigin.Begin);
            var hitsOrderAddressOffset = reader.ReadInt16();
            
            // The table entry at hitsListAddress + charId * 2 holds a signed 16-bit offset,
            // relative to that entry, to this character's hit offset list.
            var hitsOrderAddress = hitsListAddress + charId * 2 + hitsOrderAddressOffset;
            // There is one entry per animation from index 24 on, and none when the character has
            // 24 or fewer animations.
            for (int i = 0; i < (animationsCount - FirstAnimationWithHitsData); i++)
            {
                HitFramesSet hitFramesSet;
                var hitAddress = hitsOrderAddress + i * 2;
                reader.BaseStream.Seek(hitAddress, SeekOrigin.Begin);
                var addressOffsetFromStart = reader.ReadInt16();
                // A zero offset means no hit data. The empty set still takes a slot, which keeps
                // list positions aligned with animation ids.
                if (addressOffsetFromStart != 0)
                {
                    hitAddress += addressOffsetFromStart;
                    // The number of hit records equals the same animation's frame count, which is
                    // why animations are read before hits.
                    int numFrames = ret.animations[i + FirstAnimationWithHitsData].Count;
                    hitFramesSet = HitFramesSet.Read(reader, hitAddress, numFrames);
                    
                }
                else
                {
                    hitFramesSet = new HitFramesSet(0);
                }
                ret.animHits.Add(hitFramesSet);
            }
            
            // Weapons
            reader.BaseStream.Seek(weaponsListAddress + charId * 2, SeekOrigin.Begin);
            // Uses the same relative-offset scheme as the hit table, but has an entry for every
            // animation from 0.
            var weaponsOrderAddressOffset = reader.ReadInt16();
            var weaponsOrderAddress = weaponsListAddress + charId * 2 + weaponsOrderAddressOffset;
            for (int i = 0; i < animationsCount; i++)
            {
                WeaponFramesSet weaponsFramesSet;
                var weaponAddress = weaponsOrderAddress + i * 2;
                reader.BaseStream.Seek(weaponAddress, SeekOrigin.Begin);
                var addressOffsetFromStart = reader.ReadInt16();
                if (addressOffsetFromStart != 0)
                {
                    weaponAddress += addressOffsetFromStart;
                    int numFrames = ret.animations[i].Count;
                    weaponsFramesSet = WeaponFramesSet.Read(reader, weaponAddress, numFrames);
                    
                }
                else
                {
                    weaponsFramesSet = new WeaponFramesSet(0);
                }
                ret.animWeapons.Add(weaponsFramesSet);
            }
            
            return ret;
        }

        /// <summary>
        /// Produces per-animation frame lists, logic data (total duration, hitboxes, throws) and a
        /// shared array of sprite providers. Each frame's imageId indexes frameSpriteProviders.
        /// </summary>
        public void ToData(
	        BinaryReaderBigEndian reader, 
	        int characterId, 
	        out AnimationsSetData animationsData, 
	        out AnimationLogicData[] animationsLogicData,
	        out ASpriteProvider[] frameSpriteProviders)
        {
	        List<ASpriteProvider> newFrameSpriteProviders = new List<ASpriteProvider>();
	        
	        animationsData = new AnimationsSetData();
	        animationsData.animations = new AnimationData[animations.Count];

	        animationsLogicData = new AnimationLogicData[animations.Count];
	        
	        // Maps a map address to a provider index. Sharing is keyed on the map address alone.
	        Dictionary<long, int> frameToSpriteProvider = new Dictionary<long, int>();
            
            for (int animId = 0; animId < animations.Count; animId++)
            {
	            Animation animation = animations[animId];
	            
	            int numFrames = animation.Count;
                // Running tick count, where each frame starts at the sum of earlier delays. Delays
                // 4, 6, 3 give starts 0, 4, 10 and a total of 13.
                int currentFrame = 0;
                
	            AnimationData animationData = new AnimationData();
	            var hitboxes = new List<HitboxData>(animation.Count);
                animationData.frames = new AnimationFrameData[numFrames];
                
                for (int frameId = 0; frameId < numFrames; frameId++)
                {
	
	                AnimFrame animFrame = animation.GetFrame(frameId);
	                HitFrame hitFrame = GetHitFrame(animId, frameId);
	                WeaponFrame weaponFrame = GetWeaponFrame(animId, frameId);
	                
	                
	                if (!frameToSpriteProvider.TryGetValue(animFrame.mapAddress, out int spriteProviderId))
	                {
		                // A new provider's id is the list's current count, so ids follow the order
		                // in which map addresses first appear.
		                spriteProviderId = newFrameSpriteProviders.Count;
		                // Art comes either from a decompressed stream or straight from the ROM
		                // stream at the frame's art address.
		                var artStream = GetArtStream(reader, animFrame, out var artStreamAddress);
		                Sprite sprite = Sprite.Read(reader, animFrame.mapAddress, artStream, artStreamAddress);
		                RomSpriteProvider spriteProvider = new RomSpriteProvider(sprite);
	                
		                newFrameSpriteProviders.Add(spriteProvider);
		                
		                frameToSpriteProvider.Add(animFrame.mapAddress, spriteProviderId);
	                }

	                var animationFrameData = animFrame.ToAnimationFrameData(spriteProviderId);

	                if (hitFrame != null)
	                {
		                // Records with zero damage give null and add no hitbox. A kept hitbox
		                // starts at this frame's tick and lasts exactly its delay.
		                var hitboxData = hitFrame.ToHitboxData();
		                if (hitboxData != null)
		                {
                            hitboxData.frame = currentFrame;
                            hitboxData.duration = animFrame.delay;

			                hitboxes.Add(hitboxData);
		                }
	                }

	                if (weaponFrame != null)
	                {
		                // A disabled weapon record gives a null weapon entry.
		                animationFrameData.weapon = weaponFrame.ToAnimationFrameWeaponData();
	                }
	                
                    animationData.frames[frameId] = animationFrameData;

					currentFrame += animFrame.delay;
                }
                
                animationsData.animations[animId] = animationData;

                AnimationLogicData animationLogicData = new AnimationLogicData();
                // After the loop, currentFrame holds the sum of all delays, which is the
                // animation's total length.
                animationLogicData.duration = currentFrame;
                animationLogicData.hitboxes = hitboxes.ToArray();
                // Throw offsets use other animations of this character, all of which Read has
                // already loaded.
                AddThrowLogic(reader, animationLogicData, characterId, animId);
                
				animationsLogicData[animId] = animationLogicData;
            }
            
            // Character 0's animation 25 gets throw logic again after every animation is built.
            // This needs at least 26 animations, and the new ThrowLogicData replaces the one set
            // in the loop.
            if (characterId == 0)
            {
	            AnimationLogicData animationLogicData = animationsLogicData[25];
	            AddThrowLogic(reader, animationLogicData, characterId, 25);
            }

            frameSpriteProviders = newFrameSpriteProviders.ToArray();
        }

        
        /// <summary>
        /// For compressed frames the art is the stream ArtDecompressor.Run returns, with start
        /// offset 0. Otherwise the ROM stream is used at the frame's own art address.
        /// </summary>
        private Stream GetArtStream(BinaryReaderBigEndian reader, AnimFrame animFrame, out long artStreamAddress)
        {
	        if (animFrame.isCompressed)
	        {
		        artStreamAddress = 0;
		        return ArtDecompressor.Run(reader.BaseStream, animFrame.artAddress);
	        }

	        artStreamAddress = animFrame.artAddress;
	        return reader.BaseStream;
        }

        /// <summary>
        /// Lists the character and animation pairs treated as front throws. Characters 0 to 2 share
        /// animation 24.
        /// </summary>
        private bool IsFrontThrow(int characterId, int animId)
        {
	        return (characterId <= 2 && animId == 24) ||
	               (characterId == 3 && animId == 41) ||
	               (characterId == 7 && animId == 24) ||
	               (characterId == 9 && animId == 24) ||
	               ((characterId == 11 || characterId == 26 || characterId == 27) && animId == 24) ||
	               (characterId == 19 && animId == 24);
        }

        /// <summary>
        /// Lists the back-throw pairs. For characters 0 to 2 this is animation 25.
        /// </summary>
        private bool IsBackThrow(int characterId, int animId)
        {
	        return (characterId <= 2 && animId == 25) ||
	               (characterId == 17 && animId == 24) ||
	               (characterId == 19 && animId == 34) ||
	               (characterId == 25 && animId == 32);
        }

        /// <summary>
        /// Sets animationLogicData.throwLogic only for listed throw pairs and leaves other pairs
        /// untouched. The checks run in order, and a later match overwrites the table choices of an
        /// earlier one.
        /// </summary>
        private void AddThrowLogic(BinaryReaderBigEndian reader, AnimationLogicData animationLogicData, int characterId, int animId)
        {
	        // Stays -1 unless a pair matches, and then the final test skips every read.
	        int inflictOrderTable = -1;
	        int releaseTable = -1;
	        int inflictAnimationOrderIndex = 0;

	        if (characterId == 2 && animId == 39)
	        {
		        inflictOrderTable = 0xD1D6;
		        releaseTable = 0xD558 + characterId * 8;
		        inflictAnimationOrderIndex = 21;
	        }

	        if (characterId == 0 && animId == 40)
	        {
		        inflictOrderTable = 0xD1DA;
		        releaseTable = 0xD550;
		        inflictAnimationOrderIndex = 22;
	        }
	        
	        // Front throw
	        if (IsFrontThrow(characterId, animId))
	        {
		        // Per-character tables use 4-byte inflict entries and 8-byte release entries, so
		        // character 3 reads 0xD1EA and 0xD478.
		        inflictOrderTable = 0xD1DE + characterId * 4;
		        releaseTable = 0xD460 + characterId * 8;
		        inflictAnimationOrderIndex = 18;
	        }
	        
	        // Back throw
	        if (IsBackThrow(characterId, animId))
	        {
		        inflictOrderTable = 0xD3E8 + characterId * 4;
		        releaseTable = 0xD558 + characterId * 8;
		        // For back throws, characters 1 and 25 take frame count and delays from animation
		        // 19, and other characters from animation 20.
		        inflictAnimationOrderIndex = characterId is 1 or 25 ? 19 : 20;
	        }

	        if (inflictOrderTable > 0)
	        {
		        reader.BaseStream.Seek(inflictOrderTable, SeekOrigin.Begin);
		        // The entry holds a signed offset from the table address to the offset records. It
		        // is followed by a 16-bit value that, shifted right by 3, gives the lowest record
		        // index read.
		        var inflictThrowAddressOffset = reader.ReadInt16();
		        var inflictThrowAddress = inflictOrderTable + inflictThrowAddressOffset;
		        var inflictFramesDefinition = reader.ReadUInt16() >> 3;
		        
		        Animation inflictAnimation = animations[inflictAnimationOrderIndex];
		        var inflictAnimationFramesCount = inflictAnimation.Count;
		        var inflictFramesIndex = 0;
		        
		        var throwData = new ThrowLogicData();
		        animationLogicData.throwLogic = throwData;
		        // Holds one offset per index, from the inflict animation's frame count down to
		        // that lowest index inclusive. A count of 5 and a lowest index of 3 give 3
		        // offsets.
		        throwData.offsets = new OffsetData[(inflictAnimationFramesCount - inflictFramesDefinition) + 1];

		        var offsetIndex = 0;
		        // Records are 8 bytes apart and read from the highest index down, while tick times
		        // build up from frame 0. With count 5 and lowest 3, records 5, 4, 3 get ticks 0,
		        // d0 and d0+d1, where dN is frame N's delay.
		        for (int frameIndex = inflictAnimationFramesCount; frameIndex >= inflictFramesDefinition; frameIndex--)
		        {
			        OffsetData offsetData = new OffsetData();
			        reader.BaseStream.Seek(inflictThrowAddress + frameIndex * 8, SeekOrigin.Begin);
			        // Each record has x at bytes 0 to 1 and y at bytes 4 to 5. Bytes 2 to 3 are
			        // skipped.
			        var x = reader.ReadInt16();
			        reader.BaseStream.Position += 2;
			        var y = reader.ReadInt16();
			        offsetData.frame = inflictFramesIndex;
			        offsetData.offset = new IntVector2Model(x, y);
			        throwData.offsets[offsetIndex++] = offsetData;
			        inflictFramesIndex += inflictAnimation.GetFrame(inflictAnimationFramesCount - frameIndex).delay;
		        }

		        reader.BaseStream.Seek(releaseTable, SeekOrigin.Begin);
		        var movementY = reader.ReadInt32();
		        var movementX = reader.ReadInt16();
		        // The last field of the 8-byte release entry is an unsigned 16-bit damage value.
		        var releaseDamage = reader.ReadUInt16();
		        // The table holds the vertical velocity (32-bit, 16.16 fixed point) before the
		        // horizontal speed (16-bit, whole pixels), as ReleaseThrow reads them.
		        throwData.releaseVelocity = new IntVector2Model(movementX, movementY);
		        throwData.releaseDamage = releaseDamage;
	        }
        }
    }
}
