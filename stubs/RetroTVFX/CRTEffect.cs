// Stands in for RetroTVFX's CRT post effect: there is no screen to filter, so the component holds the settings the
// game gives it.
using UnityEngine;

namespace RetroTVFX
{
    public enum VideoType
    {
        Composite,
        VGA,
    }

    public class CRTEffect : MonoBehaviour
    {
        public VideoType VideoMode = VideoType.Composite;
        public bool EnablePixelMask;
        public float LumaSharpen;
    }

    // The package's demo-scene helpers; the game only names the class in a `using static`.
    public static class DemoSceneStuffs
    {
    }
}
