/*
 * Camera post-process that blits each frame through a material made from the serialized shader. It
 * passes the size of one reference pixel every frame so the shader can blend neighbouring pixels,
 * and it is active only when the filter is SelectiveComposite.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Creates a small smoothness on the texture.
    /// Works like the "linear" smoothing filter in emulators.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class Smoother : MonoBehaviour
    {
        private static Smoother Instance;
        [SerializeField] private Shader shader;

        private Material material;

        private void Awake()
        {
            Instance = this;

            // Built once; property names such as "strenght" must match the shader's.
            material = new Material(shader);
            material.SetFloat("strenght", .2f);
            DontDestroyOnLoad(gameObject);
            // Starts inactive after storing Instance, so UpdateSmoothness can switch it on later.
            gameObject.SetActive(false);
        }

        public static void UpdateSmoothness()
        {
            bool enabled = GameSessionConfiguration.filter == Filter.SelectiveComposite;
            Instance.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Called only while the object is active.
        /// </summary>
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Vector2 pixelUnit = PixelPerfectCameraReference.GetPixelUnit();

            material.SetVector("unit", pixelUnit);
            Graphics.Blit(source, destination, material);
        }
    }
}
