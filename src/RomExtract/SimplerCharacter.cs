/*
 * Builds animation, logic and sprite data for a character whose frame layout comes from
 * hand-written mappings instead of ROM tables. ToData positions the art stream once, by
 * decompressing from artAddress or by seeking to it. It then passes that same stream to
 * Sprite.Read for each drawable frame in animation order, with no seek in between. Logic data
 * carries only each animation's total duration.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Sor2NewEra.Gameplay;
using UnityEngine.UI;


namespace Sor2NewEra.RomExtract
{
    public class CustomFrameMapping
    {
        public int width;
        public int height;
        public int delay;

        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Counts 64 bytes per width-height unit, so a 2 by 3 mapping takes 384 bytes.
        /// </summary>
        public int SizeInBytes => width * height * 64;
    }

    public class SimplerCharacter
    {
        private bool isCompressed;
        private long artAddress;
        private CustomFrameMapping[][] animationsMappings;

        /// <summary>
        /// Each params element is one animation's frame mappings, in animation id order.
        /// </summary>
        public SimplerCharacter(long artAddress, bool isCompressed = false, params CustomFrameMapping[][] animationsMappings)
        {
            this.isCompressed = isCompressed;
            this.artAddress = artAddress;
            this.animationsMappings = animationsMappings;
        }
        
        public void ToData(
            Stream artStream, 
            out AnimationsSetData animationsData, 
            out AnimationLogicData[] animationsLogicData,
            out ASpriteProvider[] frameSpriteProviders)
        {
            List<ASpriteProvider> newFrameSpriteProviders = new List<ASpriteProvider>();

            animationsData = new AnimationsSetData();

            var numAnimations = animationsMappings.Length;

            animationsData.animations = new AnimationData[numAnimations];
            animationsLogicData = new AnimationLogicData[numAnimations];

            if (isCompressed)
            {
                // The parameter is replaced locally by the decompressed stream. In the
                // uncompressed case, the caller's stream position moves instead.
                artStream = ArtDecompressor.Run(artStream, artAddress);
            }
            else
            {
                artStream.Seek(artAddress, SeekOrigin.Begin);
            }
            
            for (int animId = 0; animId < numAnimations; animId++)
            {
                var animationMappings = animationsMappings[animId];
                
                int numFrames = animationMappings.Length;
                int currentFrame = 0;
                
                AnimationData animationData = new AnimationData();
                animationData.frames = new AnimationFrameData[numFrames];
                
                for (int frameId = 0; frameId < numFrames; frameId++)
                {
                    
                    var frameMapping = animationMappings[frameId];

                    var spriteProviderId = -1;
                    // Frames with zero width or height get no sprite and imageId -1, but their
                    // delay still counts toward the duration.
                    if (frameMapping.width > 0 && frameMapping.height > 0)
                    {
                        // Ids follow creation order, so they match positions in
                        // frameSpriteProviders.
                        spriteProviderId = newFrameSpriteProviders.Count;
                        Sprite sprite = Sprite.Read(artStream, frameMapping);
                        RomSpriteProvider spriteProvider = new RomSpriteProvider(sprite);
	                
                        newFrameSpriteProviders.Add(spriteProvider);
                    }

                    AnimationFrameData animationFrameData = new AnimationFrameData
                    { 
                        duration = frameMapping.delay, 
                        imageId = spriteProviderId
                    };
                    animationData.frames[frameId] = animationFrameData;

                    currentFrame += frameMapping.delay;
                }
                
                animationsData.animations[animId] = animationData;

                AnimationLogicData animationLogicData = new AnimationLogicData();
                animationLogicData.duration = currentFrame;
                animationsLogicData[animId] = animationLogicData;
            }

            frameSpriteProviders = newFrameSpriteProviders.ToArray();
        }
    }
}
