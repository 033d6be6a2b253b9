/*
 * MonoBehaviours that give static access to cameras and post effects and apply
 * GameSessionConfiguration to them. Each Awake stores its component in a static field and keeps
 * its object across scene loads, so the static methods work only after that object has awoken, and
 * a later instance overwrites the field. PixelPerfectCameraReference holds the reference camera
 * and pixel-perfect settings. PixelPerfectCameraSet copies its orthographic size, and optionally
 * its viewport rect, onto another camera before that camera renders. PostEffects and Scanlines
 * switch their effect objects on or off from the configuration.
 */
using UnityEngine;
using UnityEngine.U2D;

namespace Sor2NewEra.Gameplay
{
    [RequireComponent(typeof(PixelPerfectCamera), typeof(Camera))]
    public class PixelPerfectCameraReference : MonoBehaviour
    {
        private static Camera referenceCamera;
        private static PixelPerfectCamera pixelPerfectCamera;

        private void Awake()
        {
            referenceCamera = GetComponent<Camera>();
            pixelPerfectCamera = GetComponent<PixelPerfectCamera>();
            DontDestroyOnLoad(gameObject);
        }

        public static int GetPixelRatio()
        {
            return pixelPerfectCamera.pixelRatio;
        }

        /// <summary>
        /// Returns the size of one reference pixel as a fraction of the screen on each axis. For
        /// example, a scaled width of 1280 with refResolutionX 320 gives pixel_w 4, and 4 / 1280 =
        /// 1/320. Smoother feeds this to its shader.
        /// </summary>
        public static Vector2 GetPixelUnit()
        {
            int width = pixelPerfectCamera.refResolutionX;
            int height = pixelPerfectCamera.refResolutionY;

            float pixel_w = ((float)referenceCamera.scaledPixelWidth) / ((float)width);
            float pixel_h = ((float)referenceCamera.scaledPixelHeight) / ((float)height);

            return new Vector2(pixel_w / referenceCamera.scaledPixelWidth,
                pixel_h / referenceCamera.scaledPixelHeight);
        }

        public static void UpdateStretchFill()
        {
            pixelPerfectCamera.stretchFill = GameSessionConfiguration.stretchImage;
        }

        /// <summary>
        /// Changes only the horizontal reference resolution; GetPixelUnit's x follows it.
        /// </summary>
        public static void SetCameraWidth(int width)
        {
            pixelPerfectCamera.refResolutionX = width;
        }

        public static void ApplyCameraSettings(Camera camera, bool clip)
        {
            camera.orthographicSize = referenceCamera.orthographicSize;

            // With clip false, the target camera keeps its own viewport rect.
            if (clip)
            {
                camera.rect = referenceCamera.rect;
            }
        }

        public static void SetBackgroundColor(Color color)
        {
            referenceCamera.backgroundColor = color;
        }
    }

    [RequireComponent(typeof(Camera))]
    public class PixelPerfectCameraSet : MonoBehaviour
    {
        [SerializeField] private bool clip = true;
        private Camera camera;

        private void Awake()
        {
            camera = GetComponent<Camera>();
        }

        /// <summary>
        /// Runs before each render of this camera, so changes to the reference camera take effect
        /// on the next frame.
        /// </summary>
        private void OnPreRender()
        {
            PixelPerfectCameraReference.ApplyCameraSettings(camera, clip);
        }
    }

    [RequireComponent(typeof(RetroTVFX.CRTEffect))]
    [RequireComponent(typeof(Camera))]
    public class PostEffects : MonoBehaviour
    {
        private static RetroTVFX.CRTEffect crtEffect;

        private void Awake()
        {
            crtEffect = GetComponent<RetroTVFX.CRTEffect>();
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Any filter other than Vga or Composite, including SelectiveComposite (which Smoother
        /// handles), turns the CRT object off.
        /// </summary>
        public static void UpdatePostEffects()
        {
            switch (GameSessionConfiguration.filter)
            {
                case Filter.Vga:
                    UseVGAFilter();
                    break;
                case Filter.Composite:
                    UseScanLines();
                    break;
                default:
                    UseAllEffectsOff();
                    break;
            }
        }

        private static void UseVGAFilter()
        {
            crtEffect.gameObject.SetActive(true);

            crtEffect.VideoMode = RetroTVFX.VideoType.VGA;
            // The pixel mask follows the darker-colours setting only in VGA mode; Composite leaves
            // it as it was last set.
            crtEffect.EnablePixelMask = GameSessionConfiguration.useDarkerColors;
        }

        private static void UseScanLines()
        {
            crtEffect.gameObject.SetActive(true);

            crtEffect.VideoMode = RetroTVFX.VideoType.Composite;
            crtEffect.LumaSharpen = 1.0f;
        }

        private static void UseAllEffectsOff()
        {
            crtEffect.gameObject.SetActive(false);
        }
    }

    [RequireComponent(typeof(ScanlinesEffect))]
    [RequireComponent(typeof(Camera))]
    public class Scanlines : MonoBehaviour
    {
        private static ScanlinesEffect scanlinesEffect;

        private void Awake()
        {
            scanlinesEffect = GetComponent<ScanlinesEffect>();
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Values in (0, 1] enable the effect with hardness 1 - value, so 0.25 gives hardness 0.75.
        /// Any other value hides the object and leaves the hardness as it was.
        /// </summary>
        public static void UpdateScanlines()
        {
            bool enabled = GameSessionConfiguration.scanlines > 0.0f &&
                GameSessionConfiguration.scanlines <= 1.0f;

            scanlinesEffect.gameObject.SetActive(enabled);

            if (!enabled)
                return;

            scanlinesEffect.hardness = 1.0f - GameSessionConfiguration.scanlines;
        }

        private void Update()
        {
            // Recomputed every frame so the line width tracks the current pixel ratio; a ratio of
            // 4 gives 0.5.
            scanlinesEffect.lineWidth = 2f / PixelPerfectCameraReference.GetPixelRatio();
        }
    }
}
