/*
 * A truck layer that applies the usual camera parallax; once stage2DoorBroken is set, it also
 * subtracts the layer's positionOffset.y from Y.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomScrollableLayerTruck : RomScrollableLayer
    {
        public RomScrollableLayerTruck(SceneBackgroundLayerData layerData) : base(layerData){}

        public override void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false)
        {

            var parallaxOffsetFactor = layerData.parallax - Vector2.one;
            var cameraPositionWithParallax = (Vector2)cameraPosition * parallaxOffsetFactor;

            if (game.stage2DoorBroken)
                cameraPositionWithParallax.y -= layerData.positionOffset.y;

            UpdateTransformPosition(cameraPositionWithParallax, lerp);
        }
    }
}
