/*
 * Applies a full-screen post effect: each frame is blitted through a material made from the shader
 * given to SetShader, with a second camera's render bound as a mask texture. Until a shader is
 * set, frames pass through unchanged. Instance points at this component from Awake until
 * OnDestroy. UpdateRenderSettings runs before the mask render to feed the material a scrolling
 * start line and the pixel ratio.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class CameraEffectsMaterial : MonoBehaviour
    {
        public Material Material { get; private set; }

        [SerializeField] private Camera effectsCamera;
        private float effectFrameCounter;
        public static CameraEffectsMaterial Instance { get; private set; }
        
        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        public void SetShader(Shader shader)
        {
            // Each call builds a new Material, replacing the previous one.
            Material = new Material(shader);
        }

        /// <summary>
        /// Without a shader set, the effect is skipped and the source is copied unchanged.
        /// </summary>
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (Material == null)
            {
                Graphics.Blit(source, destination);
                return;
            }
            
            UpdateRenderSettings();
            
            // 10% larger than possible
            var width = (int)(source.width * 1.1f);

            // The mask is reallocated only when its size changes, releasing the old temporary
            // texture first; a 1920-wide source needs a 2112-wide mask.
            if (effectsCamera.targetTexture == null || effectsCamera.targetTexture.width != width || effectsCamera.targetTexture.height != source.height)
            {
                if (effectsCamera.targetTexture != null)
                    RenderTexture.ReleaseTemporary(effectsCamera.targetTexture);
                effectsCamera.targetTexture = RenderTexture.GetTemporary(width, source.height, 0, source.format);
                effectsCamera.targetTexture.filterMode = FilterMode.Point;
            }
            
            effectsCamera.Render();
            Material.SetTexture("_MaskTex33", effectsCamera.targetTexture);
            Graphics.Blit(source, destination, Material);
        }
        
        private void UpdateRenderSettings()
        {
            if (GameSessionBehavior.Instance != null && !GameSessionBehavior.Instance.IsGamePaused)
            {
                // Without improvements the start line moves in whole steps only.
                var startingLine = GameSessionConfiguration.data.hasImprovements ?
                    effectFrameCounter : (int)effectFrameCounter;
                Material.SetFloat("_StartingLine", startingLine);
                // Counts elapsed fixed steps: 60 rendered frames per second with a 0.02 s fixed
                // step add about 0.83 per frame; it holds still while paused or with no session.
                effectFrameCounter += Time.deltaTime / Time.fixedDeltaTime;
            }
            Material.SetInteger("_PixelRatio33", PixelPerfectCameraReference.GetPixelRatio());
        }
    }
}
