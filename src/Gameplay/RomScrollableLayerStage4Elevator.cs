/*
 * An elevator layer scrolling vertically in 16.16 fixed point. Its velocity grows each frame up to
 * a cap and adds to offsetY. Entering scene 5 resets both, and leaving scene 10 eases the velocity
 * to zero. The integer pixel part of offsetY is added to the parallax Y.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomScrollableLayerStage4Elevator : RomScrollableLayer
    {
        /// <summary>
        /// 17 pixels per frame in 16.16 format.
        /// </summary>
        private const float maxVelocity = 65536.0f * 17;
        private const float acceleration = 256f;
        private float velocity = 0;
        private float offsetY = 0;

        public RomScrollableLayerStage4Elevator(SceneBackgroundLayerData layerData) : base(layerData)  {}

        /// <summary>
        /// Keeps the integer pixel part, e.g. 0x00030000 gives 3.
        /// </summary>
        float GetRealOffset() => (int)offsetY >> 16;

        public override void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false)
        {
            var parallaxOffsetFactor = layerData.parallax - Vector2.one;
            var cameraPositionWithParallax = (Vector2)cameraPosition * parallaxOffsetFactor;

            if (game.sceneState == SceneState.EnterSceneTransition && game.sceneId == 5)
            {
                offsetY = 0;
                velocity = 0;
            }
            else if (game.sceneState == SceneState.ExitSceneTransition && game.sceneId == 10)
            {
                // With 420 frames left progress is 0, and with 240 left it is 1. The velocity
                // fades over those frames, and Mathf.Lerp clamps outside them.
                var progress = 1 - ((game.sceneTransitionFramesLeft - 180f - 60f) / 180f);
                offsetY += Mathf.Lerp(velocity, 0, progress) * ViewConstants.FrameFraction;
            }
            else
            {
                if (velocity < maxVelocity)
                    velocity += acceleration * ViewConstants.FrameFraction;

                offsetY += velocity * ViewConstants.FrameFraction;

            }


            if (offsetY < 0)
                offsetY = 0;

            // Wraps every 256 pixels so the pattern loops and the int cast stays in range.
            offsetY %= 65536f * 256;

            cameraPositionWithParallax.y += GetRealOffset();
            UpdateTransformPosition(cameraPositionWithParallax, lerp);
        }
    }
}
