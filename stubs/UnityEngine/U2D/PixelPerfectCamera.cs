// Stand-in for UnityEngine.U2D.PixelPerfectCamera (2D Pixel Perfect package): the reference
// resolution (320x180 by default) and the whole-number zoom it gives on the camera beside it.
using System;

namespace UnityEngine.U2D
{
    [RequireComponent(typeof(Camera))]
    public class PixelPerfectCamera : MonoBehaviour
    {
        public int refResolutionX { get; set; } = 320;

        public int refResolutionY { get; set; } = 180;

        public bool stretchFill { get; set; }

        /// <summary>
        /// How many screen pixels one reference pixel takes: the largest whole zoom at which the
        /// reference resolution fits the camera, at least 1.
        /// </summary>
        public int pixelRatio
        {
            get
            {
                Camera camera = GetComponent<Camera>();
                return Math.Max(1, Math.Min(camera.scaledPixelWidth / refResolutionX, camera.scaledPixelHeight / refResolutionY));
            }
        }
    }
}
