/*
 * Effect that fades one 16-colour palette line from a source, or black when none is given, towards
 * a target over a number of seconds. OnPlay copies the current line as the target when none was
 * given, then starts a coroutine on the session behaviour that writes the blended palette on each
 * unpaused frame. The coroutine handle is static, so only one fade of any line runs at a time.
 * OnCancel stops it and writes the source colours back.
 */
using System.Collections;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Fades a palette line from a source palette to a target palette.
    /// </summary>
    public class FadePaletteEffect : AViewEffect
    {
        /// <summary>
        /// Shared by all instances, so a second OnPlay returns while any fade is running, even one
        /// on another line.
        /// </summary>
        private static Coroutine fadeCoroutine;

        private Texture2D sourcePalette; //Either fully black, or a given palette line
        private Texture2D targetPalette; //(If ignored, a copy from the current palette is made)
        private readonly int paletteLine;
        private readonly float fadeTimeInSeconds;

        /// <summary>
        /// Matching window of 180 frames.
        /// </summary>
        protected override int FramesToBeReused => 3 * 60;

        public FadePaletteEffect(int paletteLine, Texture2D sourcePalette = null, Texture2D targetPalette = null, float fadeTimeInSeconds = 2.0f)
            : base(-1) //The palette fade does not refer to any entity.
        {
            this.paletteLine = paletteLine;

            this.sourcePalette = sourcePalette;

            this.targetPalette = targetPalette;

            this.fadeTimeInSeconds = fadeTimeInSeconds;
        }

        protected override bool Equals(AViewEffect y)
        {
            if (!(y is FadePaletteEffect))
                return false;

            var castedEffect = y as FadePaletteEffect;
            // Matched by palette line only; a different source, target or duration still counts as
            // equal.
            return paletteLine == castedEffect.paletteLine;
        }

        protected override void OnCancel(GameObject root)
        {
            if (fadeCoroutine == null)
            {
                return;
            }

            GameSessionBehavior.Instance.StopCoroutine(fadeCoroutine);
            fadeCoroutine = null;

            // A blend value of 0 restores the source colours, or black when there is no source.
            ApplyPalette(0.0f);
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            if (fadeCoroutine != null) //Already playing
            {
                return;
            }

            // Copied on the first play only, because ApplyPalette overwrites the same line it
            // reads from; later plays reuse this copy.
            if(targetPalette == null)
            {
                var originalTex = PaletteLines.GetPaletteLine(paletteLine);
                targetPalette = Texture2DUtilities.Copy(originalTex);
            }

            fadeCoroutine = GameSessionBehavior.Instance.StartCoroutine(FadeCoroutine());
        }

        private void ApplyPalette(float lerpValue)
        {
            var pal = PaletteLines.GetPaletteLine(paletteLine);

            // Only the first 16 pixels of row 0 are written, and alpha always comes from the
            // target.
            for (int i = 0; i < 16; i++)
            {
                var colorSource = sourcePalette != null ? sourcePalette.GetPixel(i, 0) : Color.black;
                var colorTarget = targetPalette.GetPixel(i, 0);
                Color resLerped = Color.Lerp(colorSource, colorTarget, lerpValue);
                resLerped.a = colorTarget.a;
                pal.SetPixel(i, 0, resLerped);
            }

            pal.Apply();
        }

        /// <summary>
        /// Progress grows by Time.deltaTime only while the game is unpaused; a 2-second fade at 60
        /// fps takes about 120 writes.
        /// </summary>
        private IEnumerator FadeCoroutine()
        {
            float progress = 0.0f;

            while (progress < fadeTimeInSeconds)
            {
                if (GameSessionBehavior.Instance.IsGamePaused)
                {
                    yield return null;
                    continue;
                }

                // For example, 0.5 s into a 2 s fade gives a blend value of 0.25.
                float math01r = progress / fadeTimeInSeconds;
                ApplyPalette(math01r);

                progress += Time.deltaTime;
                yield return null;
            }

            fadeCoroutine = null;
        }
    }
}
