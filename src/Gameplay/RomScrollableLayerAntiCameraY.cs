/*
 * A background layer that scrolls like its base class horizontally but fixes its world Y to the
 * camera. After the base update, which lerps only when improvements are enabled whatever lerp the
 * caller passed, Y is reset every frame to the camera Y minus 0.34.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomScrollableLayerAntiCameraY : RomScrollableLayer
    {
        public RomScrollableLayerAntiCameraY(SceneBackgroundLayerData layerData) : base(layerData)
        {
        }

        public override void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false)
        {
            base.UpdatePosition(in game, cameraPosition, GameSessionConfiguration.data.hasImprovements);
            backgroundObject.transform.position = new Vector3(
                backgroundObject.transform.position.x, GameView.CameraPossitioner.position.y + -0.34f,
                backgroundObject.transform.position.z);
        }
    }
}
