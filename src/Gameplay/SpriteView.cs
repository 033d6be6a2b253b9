/*
 * Draws one entity's animation frame on a SpriteRenderer. The constructor finds or adds the
 * renderer, loads the entity data and gives palette entities a palette-indexed material. Each
 * UpdateSprite call hides the sprite for a negative animation id; otherwise it adjusts the frame
 * through Interpolate, sets the frame's sprite and flip, and then sets the material's "_Palette"
 * texture. That palette is the shared black one, a randomized enemy palette or a PaletteLines
 * entry.
 */
using Sor2NewEra.RomExtract;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class SpriteView
    {
        /// <summary>
        /// Created on first use and shared by every instance.
        /// </summary>
        private static Texture2D blackPalette;
        private AEntityData entityData;
        private SpriteRenderer viewRenderer;
        private int entityPack;
        private int entityId;

        private static Texture2D BlackPalette
        {
            get
            {
                if(blackPalette == null)
                {
                    blackPalette = Texture2DUtilities.Create(16, 1, TextureFormat.ARGB32);

                    for (int i = 0; i < 16; i++)
                    {
                        blackPalette.SetPixel(
                            i,
                            0,
                            Color.black
                        );
                    }

                    // All 16 entries are black except index 0, which is made transparent; Apply
                    // uploads the pixels.
                    Color emptyColor = blackPalette.GetPixel(0, 0);
                    emptyColor.a = 0;
                    blackPalette.SetPixel(
                        0,
                        0,
                        emptyColor
                    );
                    blackPalette.Apply();
                }

                return blackPalette;
            }
        }
        public int EntityPack => entityPack;

        public int EntityId => entityId;

        public AEntityData EntityData => entityData;

        public SpriteRenderer Renderer => viewRenderer;

        public SpriteView(int entityPack, int entityId, GameObject viewObject)
        {
            this.entityPack = entityPack;
            this.entityId = entityId;

            viewRenderer = viewObject.GetComponent<SpriteRenderer>();

            if (viewRenderer == null)
            {
                viewRenderer = viewObject.AddComponent<SpriteRenderer>();
            }

            entityData = ContentPacksUtils.GetEntityData(EntityPack, EntityId);

            // Only entities that use palettes get the palette-indexed material; the others keep
            // the renderer's current one.
            if (entityData != null && entityData.UsePalette)
            {
                viewRenderer.material = GameSessionConfiguration.data.hasImprovements
                    ? ViewConstants.PaletteIndexedBlinkerMaterial
                    : ViewConstants.PaletteIndexedMaterial;
            }
        }

        int previousAnimationId;
        int previousFrame = 0;

        /// <summary>
        /// Chosen once and kept for this view, so an enemy keeps the same random palette between
        /// frames.
        /// </summary>
        int randomPaletteId = -1;

        private void ClearInterpolationData()
        {
            previousAnimationId = -1;
            previousFrame = 0;
        }


        public void UpdateSprite(
            int animationId,
            int currentFrame,
            bool flip = false,
            int paletteLine = -1
        )
        {
            // A destroyed renderer also compares equal to null in Unity.
            if (viewRenderer == null)
            {
                return;
            }

            // A negative id hides the sprite and resets the tracking, so the next animation starts
            // fresh.
            if (animationId < 0)
            {
                viewRenderer.sprite = null;
                ClearInterpolationData();

                return;
            }

            // Must run before the frame lookup, because it can change both the animation and the
            // frame.
            Interpolate(ref animationId, ref currentFrame);

            AnimationFrameData data = entityData.GetFrameData(animationId, currentFrame);
            ASpriteProvider[] spriteFrames = entityData.GetSpriteFrames();
            // Missing frame data or a negative image id gives a null sprite, which hides the
            // entity.
            ASpriteProvider spriteFrame = data != null && data.imageId >= 0
                ? spriteFrames[data.imageId]
                : null;
            UnityEngine.Sprite newSprite = spriteFrame?.GetSprite();

            if (viewRenderer.sprite != newSprite)
            {
                viewRenderer.sprite = newSprite;
            }

            viewRenderer.flipX = flip;

            UpdatePalette(paletteLine);
        }

        private void UpdatePalette(int paletteLine)
        {
            Texture2D palette;
            if (paletteLine == (int)DefaultPaletteLines.BlackColor)
            {
                palette = BlackPalette;
            }
            else if (paletteLine < 0)
            {
                if (GameSessionConfiguration.data.enemiesRandomizerMode == GameSessionData.RandomizerMode.None)
                {
                    return;
                }

                EntityGuide enemyGuide = RomGuide.entityGuides[-paletteLine];
                
                // A guide whose only address is 0xA5E0 picks from the alternate addresses plus
                // that address as the last option: with 4 alternates there are 5 options, and id 4
                // selects 0xA5E0.
                bool needsCustomRomizer = enemyGuide.PaletteAddresses.Length == 1
                    && enemyGuide.PaletteAddresses[0] == 0xA5E0;
                int totalOptions = needsCustomRomizer
                    ? RomGuide.EnemyAltPaletteAddresses.Length + 1
                    : enemyGuide.PaletteAddresses.Length;

                // A new id is rolled only when none is set or the stored one is out of range for
                // the current options.
                if (randomPaletteId < 0 || randomPaletteId >= totalOptions)
                {
                    randomPaletteId = Random.Range(0, totalOptions);
                }

                int paletteAddress = needsCustomRomizer
                    ? randomPaletteId == RomGuide.EnemyAltPaletteAddresses.Length
                        ? 0xA5E0
                        : RomGuide.EnemyAltPaletteAddresses[randomPaletteId]
                    : enemyGuide.PaletteAddresses[randomPaletteId];

                palette = ContentPacks.Get(ContentPacks.OriginalPackHash).GetPalette(paletteAddress);
            }
            else
            {
                palette = PaletteLines.GetPaletteLine(paletteLine);
            }

            // Sets the texture only when it differs from the current one.
            if (palette != viewRenderer.material.GetTexture("_Palette"))
            {
                viewRenderer.material.SetTexture("_Palette", palette);
            }
        }

        private void Interpolate(ref int animationId, ref int currentFrame)
        {
            // A new animation restarts at frame 0 at most, and tracking starts again from there.
            if (previousAnimationId != animationId)
            {
                previousAnimationId = animationId;
                if (currentFrame > 0)
                {
                    currentFrame = 0;
                }
                previousFrame = currentFrame;

                return;
            }

            // Example: previous frame 3 and current frame 7 show frame 5; the next call with 8
            // shows 7. Gaps of 1 or less, gaps of 10 or more and backward jumps show the frame as
            // given.
            if(previousFrame + 1 < currentFrame && currentFrame - previousFrame < 10)
            {
                //    Account for when a strong lag frame with 17ms happens
                //    But don't account if the animation was interrupted

                previousFrame += 2;
                currentFrame = previousFrame;
            }
            else
            {
                previousFrame = currentFrame;
            }
        }
    }
}
