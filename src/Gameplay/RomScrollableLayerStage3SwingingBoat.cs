/*
 * A boat layer that behaves like a normal layer while the camera is right of a threshold.
 * Otherwise it rocks about a pivot, reversing direction once its angle leaves the range from -9.7
 * to 8.9 degrees.
 */
using UnityEngine;
using Sor2NewEra.Realm;

namespace Sor2NewEra.Gameplay
{
    public class RomScrollableLayerStage3SwingingBoat : RomScrollableLayer
    {
        private const float minAngle = -9.7f;
        private const float maxAngle = 8.9f;
        private float swingAngleSpeed = 0.0725f;

        private Vector3 rotationCenter = new Vector3(430, -480) * 0.01f;

        public RomScrollableLayerStage3SwingingBoat(SceneBackgroundLayerData layerData) : base(layerData)
        {

        }
        public override void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false)
        {
            // The threshold moves with HalfScreenExtraWidth, so widescreen moves it right by the
            // same amount.
            if (cameraPosition.x > -447 + GameModel.HalfScreenExtraWidth)
            {
                base.UpdatePosition(in game, cameraPosition, lerp);
                return;
            }


            var transform = backgroundObject.transform;

            var angle = transform.localEulerAngles.z;
            // localEulerAngles gives 0-360, so 355 becomes -5 to compare with the signed limits.
            if (angle > 180f) angle -= 360f;

            // Reversing the speed only after passing a limit lets the angle go slightly past it
            // before the next step brings it back.
            if (angle < minAngle || angle > maxAngle)
                swingAngleSpeed *= -1;

            var angleCenterOffset = rotationCenter;
            // The pivot slides 0.15 units per degree, e.g. 8 degrees gives +1.2, on top of the
            // base point (430, -480) scaled by 0.01.
            angleCenterOffset.x += 15 * angle * 0.01f;

            transform.RotateAround(transform.position + angleCenterOffset, Vector3.forward, swingAngleSpeed * ViewConstants.FrameFraction);
        }
    }
}
