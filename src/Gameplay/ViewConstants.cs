/*
 * Shared rendering constants: pixel scale, frame rate, z-order steps, smoothing and interpolation
 * settings, sprite and background offsets, plus materials and a water shader loaded from Resources
 * during static initialization.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public static class ViewConstants
    {
        public const int ExtendedUILayerId = 6;
        public const string PaletteTextureName = "_Palette";
        public const float PixelsPerUnit = 100f;
        public const int FramesPerSecond = 60;
        /// <summary>
        /// At 100 pixels per unit, one pixel is 0.01 units.
        /// </summary>
        public const float UnitsPerPixel = 1f / PixelsPerUnit;
        public const float MinimumZOrderDifference = 0.0003f;
        public const float MinimumWeaponZOrderDifference = 0.00001f;
        public const int SmoothingDistanceLimit = 100;
        public const float DefaultSmoothing = 0.5f;
        public const float ShortSmoothing = 0.75f;
        public const float NoSmoothing = 0f;
        public const float InterpolationDistanceReference = 200f;
        public const float MinInterpolationDelay = 0.2f;
        public const float MaxInterpolationDelay = 0.8f;
        public const int SpritesOffsetY = 0xDD;
        public const int BackgroundOffsetY = -34;

        /// <summary>
        /// Resources.Load returns null when no asset of that name and type exists, so any of these
        /// three can be null.
        /// </summary>
        public static readonly Material PaletteIndexedMaterial = Resources.Load<Material>("PaletteIndexedMaterial");
        public static readonly Material PaletteIndexedBlinkerMaterial = Resources.Load<Material>("PaletteIndexedBlinkerMaterial");
        public static readonly Shader WaterEffectShader = Resources.Load<Shader>("WaterShader");

        /// <summary>
        /// Render frame time divided by the fixed step; a 1/120 s frame with a 1/60 s fixed step
        /// gives 0.5.
        /// </summary>
        public static float FrameFraction => Time.deltaTime / Time.fixedDeltaTime;
    }
}
