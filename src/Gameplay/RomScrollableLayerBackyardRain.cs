/*
 * A rain layer that applies camera parallax and shifts itself sideways in 128-pixel steps through
 * a 4-frame loop driven by Time.time. The layer named "Top Rain" is also switched on or off to
 * follow the improvements setting.
 */
using Sor2NewEra.Gameplay;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomScrollableLayerBackyardRain : RomScrollableLayer
    {
        public const float spectatorsFrameRate = 0.13333334f;
        private readonly float rainFrameRate;
        private bool clearedTopLines;

        public RomScrollableLayerBackyardRain(SceneBackgroundLayerData layerData, float rainFrameRate = 0.06666667f) : base(layerData)
        {
            this.rainFrameRate = rainFrameRate;
        }
        public override void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false)
        {
            CheckClassicClearTopLines();

            var parallaxOffsetFactor = layerData.parallax - Vector2.one;
            var cameraPositionWithParallax = (Vector2)cameraPosition * parallaxOffsetFactor;

            // 4 frames animation, 128px each
            int frameCounter = (int) (Time.time / rainFrameRate) % 4;
            // Example: at the default rate of 1/15 s, Time.time 1.0 gives frame 15 % 4 = 3, a
            // shift of 384 pixels.
            cameraPositionWithParallax.x -= frameCounter * 128;

            UpdateTransformPosition(cameraPositionWithParallax, lerp);
        }

        private void CheckClassicClearTopLines()
        {
            if (layerData.layerName != "Top Rain") return;
            // Acts only when the setting equals clearedTopLines, then flips the flag. SetActive
            // therefore runs once per change instead of every frame. With improvements off from
            // the start, the object is left as it was.
            if (GameSessionConfiguration.data.hasImprovements != clearedTopLines) return;

            backgroundObject.SetActive(GameSessionConfiguration.data.hasImprovements);
            clearedTopLines = !clearedTopLines;
        }
    }
}
