/*
 * Fades the intro logo in, loads the saved settings, and after a timer or a skip swaps the logo
 * for the disclaimer. The Start coroutine runs in order: fade in, wait one second, apply settings,
 * enable skipping, wait the configured delay, then fade out. The timer and the skip both call the
 * same swap, and a flag lets it run only once.
 */
using Sor2NewEra.Gameplay;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sor2NewEra.Menu
{
    public class IntroBehaviour : MonoBehaviour
    {
        [SerializeField] private float secondsToAutomaticallyFadeOut = 3;
        [SerializeField] private GameObject logoRoot;
        [SerializeField] private GameObject disclaimerRoot;
        /// <summary>
        /// Set on the first call to FadeToDisclaimer, so a skip followed by the timer, or the
        /// reverse, starts only one fade.
        /// </summary>
        private bool fadingToDisclaimer = false;
        private SkippableUI skippable;

        private IEnumerator Start()
        {
            FadeCanvasLocator.Canvas.FadeIn(fadeTimeMultiplier: 1);
            yield return new WaitForSeconds(1);

            LoadSettings();

            // Skipping is enabled only after the settings are loaded, so an early skip cannot
            // bypass them.
            skippable = new SkippableUI(FadeToDisclaimer);

            yield return new WaitForSeconds(secondsToAutomaticallyFadeOut);
            FadeToDisclaimer();
        }

        private void OnDestroy()
        {
            // Stops the skip hook from calling FadeToDisclaimer after this object is gone.
            skippable?.Cancel();
        }

        private static void LoadSettings()
        {
            GameSessionConfiguration.LoadFromPlayerPrefs();
            PostEffects.UpdatePostEffects();
            Scanlines.UpdateScanlines();
            Darkener.UpdateDarkeness();
            PixelPerfectCameraReference.UpdateStretchFill();
            GlobalInput.Instance.LoadControls();
        }

        private void FadeToDisclaimer()
        {
            if (!fadingToDisclaimer)
            {
                fadingToDisclaimer = true;
                FadeCanvasLocator.Canvas.FadeOut(() =>
                {
                    logoRoot.SetActive(false);
                    disclaimerRoot.SetActive(true);
                }, fadeTimeMultiplier: 2);
            }
        }
    }
}
