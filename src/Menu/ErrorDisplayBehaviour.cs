/*
 * Shows one on-screen message at a time and hides it after a delay. LogError and LogWarning also
 * write to the Unity console. A new message stops the previous hide timer, replaces the text and
 * restarts the countdown.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Sor2NewEra.Menu
{
    [RequireComponent(typeof(TMP_Text))]
    public class ErrorDisplayBehaviour : MonoBehaviour
    {
        private static ErrorDisplayBehaviour instance;
        private TMP_Text errorText;

        private void Awake()
        {
            errorText = GetComponent<TMP_Text>();
            // Later calls go through this static instance, so the component must have awoken
            // first; it starts hidden.
            instance = this;
            DontDestroyOnLoad(gameObject);
            gameObject.SetActive(value: false);
        }

        private static void Log(string message, Color color, float time)
        {
            instance.StopAllCoroutines();
            instance.gameObject.SetActive(value: true);
            instance.errorText.text = message;
            instance.errorText.color = color;
            // The hide timer uses real time, so it runs even when time scale is zero.
            instance.StartCoroutine(DelayedTextDeactivationEnumerator(time));
        }

        private static IEnumerator DelayedTextDeactivationEnumerator(float time)
        {
            yield return new WaitForSecondsRealtime(time);
            instance.gameObject.SetActive(value: false);
        }

        public static void LogError(string message, Exception exception = null, float time = 10f)
        {
            // Any exception is logged before the message.
            if (exception != null) Debug.LogException(exception);
            Debug.LogError(message);
            Log(message, Color.red, time);
        }

        public static void LogWarning(string message, Exception exception = null, float time = 10f)
        {
            if (exception != null) Debug.LogException(exception);
            Debug.LogWarning(message);
            Log(message, new Color(1f, 0.86f, 0f), time);
        }

        /// <summary>
        /// Goes only to the screen, not to the console.
        /// </summary>
        public static void LogMessage(string message, float time = 10f)
        {
            Log(message, Color.white, time);
        }
    }
}
