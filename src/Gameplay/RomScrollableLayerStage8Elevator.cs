/*
 * An elevator layer stored in 16.16 fixed point. On scene entry it starts at that scene's target,
 * then moves down one pixel per frame to the next target, playing one sound when it starts and
 * another when it stops. While the offset is above the last target, it also moves the objects
 * named "Shiva" and "Mr.X" by this layer's local Y plus 0.34.
 */
using Sor2NewEra.Realm;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomScrollableLayerStage8Elevator : RomScrollableLayer
    {
        /// <summary>
        /// Static, so every instance shares it, while isMoving belongs to each instance.
        /// </summary>
        private static  float offsetY;
        private const   float velocity = 65536f;

        private bool isMoving;

        /// <summary>
        /// Y in pixels: 768, 736, 480, 224, 0, 0. The index is sceneId - 1, so only scenes 1 to 6
        /// are valid; scene 1 moves from 768 to 736.
        /// </summary>
        private int[] targetsY = {
            65536 * 768,
            65536 * 736,
            65536 * 480,
            65536 * 224,
            0,
            0
        };

        public RomScrollableLayerStage8Elevator(SceneBackgroundLayerData layerData) : base(layerData){}

        public override void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false)
        {

            var parallaxOffsetFactor = layerData.parallax - Vector2.one;
            var cameraPositionWithParallax = (Vector2)cameraPosition * parallaxOffsetFactor;

            var level = game.sceneId - 1;

            var startY = targetsY[level];
            var endY = level + 1 < targetsY.Length ? targetsY[level + 1] : 0;

            if (game.sceneState == SceneState.EnterSceneTransition)
            {
                isMoving = false;
                // Re-seeded on every frame of the enter transition, so movement starts only after
                // it ends.
                offsetY = startY;
            }
            else
            {
                if (offsetY > endY)
                {
                    offsetY -= velocity * ViewConstants.FrameFraction;

                    if (!isMoving)
                    {
                        isMoving = true;
                        new AudioEffect(-1, ContentPacks.OriginalPackHash, "SE40", AudioEffect.Channel.sfxBgm, false).SchedulePlay(-1, -1);
                    }
                }

                if (offsetY <= endY)
                {
                    offsetY = endY;

                    if (isMoving)
                    {
                        isMoving = false;
                        new AudioEffect(-1, ContentPacks.OriginalPackHash, "SE41", AudioEffect.Channel.sfxBgm, false).SchedulePlay(-1, -1);
                    }
                }
            }

            cameraPositionWithParallax.y += (int)offsetY >> 16;
            UpdateTransformPosition(cameraPositionWithParallax, lerp);

            // The last target is 0, so this holds whenever any offset remains.
            if (offsetY > targetsY[targetsY.Length - 1])
            {
                var translation = new Vector3(0, backgroundObject.transform.localPosition.y - -0.34f, 0);

                var shiva = GameObject.Find("Shiva");
                // GameObject.Find returns only active objects with that exact name. The
                // translation is added on every frame the condition holds.
                if (shiva != null) shiva.transform.localPosition += translation;

                var mrX = GameObject.Find("Mr.X");
                if (mrX != null) mrX.transform.localPosition += translation;
            }
        }
    }
}
