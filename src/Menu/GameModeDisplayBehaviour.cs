/*
 * Shows a short game mode banner that fades out by itself. Show clears the error display, makes
 * the banner fully opaque and restarts the hide routine. The routine waits until both fades have
 * revealed the screen, holds the message for the given real-time seconds, then lowers alpha frame
 * by frame.
 */
using System.Collections;
using Sor2NewEra.Gameplay;
using TMPro;
using UnityEngine;

namespace Sor2NewEra.Menu
{
    [RequireComponent(typeof(TMP_Text))]
    public class GameModeDisplayBehaviour : MonoBehaviour
    {
        private static GameModeDisplayBehaviour instance;
        private TMP_Text text;

        private void Awake()
        {
            text = GetComponent<TMP_Text>();
            instance = this;
            DontDestroyOnLoad(gameObject);
            gameObject.SetActive(value: false);
        }

        public static void Show(string message, float time = 2f)
        {
            if (instance == null)
                return;

            // Replaces whatever the error display shows, so the two texts don't appear together.
            ErrorDisplayBehaviour.LogMessage("");
            instance.StopAllCoroutines();
            instance.gameObject.SetActive(value: true);
            instance.text.text = message;
            // Alpha is restored because an interrupted fade can leave it partly transparent.
            Color visibleColor = instance.text.color;
            visibleColor.a = 1f;
            instance.text.color = visibleColor;

            instance.StartCoroutine(instance.DelayedTextDeactivationEnumerator(time));
        }

        private IEnumerator DelayedTextDeactivationEnumerator(float time)
        {
            // Waits for both the overlay canvas and the world fader, so the banner isn't spent
            // while the screen is still covered.
            yield return new WaitUntil(
                () => FadeCanvasLocator.Canvas.IsVisible
                    && BetweenStagesBehavior.Instance.WorldFader.IsVisible);
            yield return new WaitForSecondsRealtime(time);

            while (text.color.a > 0)
            {
                Color color = text.color;
                // Alpha falls by scaled frame time, so a full fade takes about one second at
                // normal speed and stalls while time scale is zero.
                color.a -= Time.deltaTime;
                text.color = color;

                yield return null;
            }

            instance.gameObject.SetActive(value: false);
        }
    }
}
