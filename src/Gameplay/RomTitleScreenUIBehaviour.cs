/*
 * Draws the title screen text with the HUD texture and blinks a press-any-button prompt. After the
 * fade-in, any button fades out and loads the main menu scene.
 */
using System.Collections;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomTitleScreenUIBehaviour : RomUIBehaviour
    {
        public void Awake()
        {
            // The original pack's HUD provider must be a RomHudProvider. Otherwise the as cast
            // gives null and reading hudTexture throws.
            Setup(transform, (ContentPacks.Original.hudProvider as RomHudProvider).hudTexture);
            // Once the screen has faded in, any button goes on to the main menu.
            FadeCanvasLocator.Canvas.FadeIn(() => new Menu.SkippableUI(() =>
                FadeCanvasLocator.Canvas.FadeOut(() => UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu"), 2)));
        }

        public void Setup(Transform root, Texture2D hudTexture)
        {
            Setup(root, in hudTexture, 0f, true);
            DrawText(-1, 3, "SOR2 © 1992 #$%& - NE © 2021-2023 lorrera");
            DrawText(10, 1, "Music © FENSAZO");
            StartCoroutine(TogglePressStartButton());
            StartCoroutine(TriggerPaletteRotation());
        }

        private IEnumerator TogglePressStartButton()
        {
            while (true)
            {
                // Shows the prompt for one second, then blanks it for a quarter second with
                // sixteen spaces, the prompt's exact length, and repeats this endlessly.
                DrawText(13, 6, "Press Any Button");
                yield return new WaitForSeconds(1f);
                DrawText(13, 6, "                ");
                yield return new WaitForSeconds(0.25f);
            }
        }
        
        private IEnumerator TriggerPaletteRotation()
        {
            // Waits one frame and ends.
            yield return null;
        }
    }
}
