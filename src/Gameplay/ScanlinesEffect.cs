using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Darkens every other line of the camera image, like a CRT's scanlines. hardness is how much
    /// of the image the dark lines keep (0 is black), lineWidth the lines' height in reference
    /// pixels. Scanlines turns it on and sets both.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class ScanlinesEffect : MonoBehaviour
    {
        [SerializeField] private Shader shader;

        public float hardness = 0.5f;
        public float lineWidth = 1f;

        private Material material;

        private void Awake()
        {
            material = new Material(shader);
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            material.SetFloat("hardness", hardness);
            material.SetFloat("lineWidth", lineWidth);
            Graphics.Blit(source, destination, material);
        }
    }
}
