/*
 * Two layers share the static Offset. The main layer sets it up when each scene is entered, then
 * moves it down half a pixel per frame toward that scene's target and left toward targetX, playing
 * one sound when it starts and another when it stops. The Extra layer only applies whatever Offset
 * currently holds. If it updates before the main layer, it uses the previous frame's value.
 */
using Sor2NewEra.Realm;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomScrollableLayerStage7Elevator : RomScrollableLayer
    {
        /// <summary>
        /// 0.5 pixel per frame in 16.16 format.
        /// </summary>
        private const float velocity = 32768f;

        private bool isMoving;

        private int targetX = -65536 * 448;
        /// <summary>
        /// Y in pixels: 1280, 1280, 1024, 768, 512, 256, 0. The index is sceneId - 3, so only
        /// scenes 3 to 9 are valid; other ids throw IndexOutOfRangeException. Scene 3 starts and
        /// ends at 1280, so it does not move.
        /// </summary>
        private int[] targetsY = {
                65536 * 1280,
                65536 * 1280,
                65536 * 1024,
                65536 * 768,
                65536 * 512,
                65536 * 256,
                0
        };

        /// <summary>
        /// Static, so it is shared with RomScrollableLayerStage7ElevatorExtra and keeps its value
        /// between scenes.
        /// </summary>
        public static Vector2 Offset;

        public RomScrollableLayerStage7Elevator(SceneBackgroundLayerData layerData) : base(layerData)
        { }

        public override void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false)
        {
            var parallaxOffsetFactor = layerData.parallax - Vector2.one;
            var cameraPositionWithParallax = (Vector2)cameraPosition * parallaxOffsetFactor;
            if (GameSessionConfiguration.data.hasWideScreen)
                cameraPositionWithParallax.x += GameModel.HalfScreenExtraWidth;

            var level = game.sceneId - 3;

            var startY = targetsY[level];
            var endY = level + 1 < targetsY.Length ? targetsY[level + 1] : 0;

            if (game.sceneState == SceneState.EnterSceneTransition)
            {
                isMoving = false;
                Offset.y = startY;
                // Starts 256 pixels further left per level after the first, but never beyond
                // targetX. Example: level 2 gives -256, and level 3 would give -512, which is
                // clamped to -448.
                Offset.x = Mathf.Max(-Mathf.Max(level - 1, 0) * (65536 * 256), targetX);
            }

            // No movement happens while entering a scene; Offset is re-seeded on each of those
            // frames.
            if (game.sceneState != SceneState.EnterSceneTransition && Offset.y > endY)
            {
                Offset.y -= velocity * ViewConstants.FrameFraction;

                if (Offset.x > targetX)
                    Offset.x -= velocity * ViewConstants.FrameFraction;
                else
                    Offset.x = targetX;

                if (!isMoving)
                {
                    isMoving = true;
                    new AudioEffect(-1, ContentPacks.OriginalPackHash, "SE42", AudioEffect.Channel.sfxBgm, false).SchedulePlay(-1, -1);
                }
            }

            // Also runs during the enter transition, so a level whose start equals its end snaps
            // at once without sounds.
            if (Offset.y <= endY)
            {
                Offset.y = endY;

                if (isMoving)
                {
                    isMoving = false;
                    new AudioEffect(-1, ContentPacks.OriginalPackHash, "SE43", AudioEffect.Channel.sfxBgm, false).SchedulePlay(-1, -1);
                }
            }

            // X is truncated and Y is rounded before the 16-bit shift gives whole pixels.
            cameraPositionWithParallax += new Vector2((int)Offset.x >> 16, Mathf.RoundToInt(Offset.y) >> 16);
            UpdateTransformPosition(cameraPositionWithParallax, lerp);
        }
    }

    // This class deal with the fact that this background crosses multiple scenes.
    // Here we wait to start moving it until the last scene. Unfortunately, the rom
    // mantain this animation in way that we cannot "cut" this image before the
    // scene transition. So we need a layer for the elevator at the last scene and
    // each other elevator layer doesn't move at this scene.
    public class RomScrollableLayerStage7ElevatorExtra : RomScrollableLayer
    {
        public RomScrollableLayerStage7ElevatorExtra(SceneBackgroundLayerData layerData) : base(layerData)
        {}

        public override void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false)
        {
            var parallaxOffsetFactor = layerData.parallax - Vector2.one;
            var cameraPositionWithParallax = (Vector2)cameraPosition * parallaxOffsetFactor;
            if (GameSessionConfiguration.data.hasWideScreen)
                cameraPositionWithParallax.x += GameModel.HalfScreenExtraWidth;

            // Uses no targets of its own; it copies the main elevator's latest Offset.
            cameraPositionWithParallax += new Vector2((int)RomScrollableLayerStage7Elevator.Offset.x >> 16, Mathf.RoundToInt(RomScrollableLayerStage7Elevator.Offset.y) >> 16);
            UpdateTransformPosition(cameraPositionWithParallax, lerp);
        }
    }
}
