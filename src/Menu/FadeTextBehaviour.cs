using System.Collections;
using TMPro;
using UnityEngine;

namespace Sor2NewEra.Menu
{
    /// <summary>
    /// Fades the text on this object out to transparent, at the pace of FadeCanvasBehaviour: at
    /// multiplier 1 a full fade takes about one second.
    /// </summary>
    [RequireComponent(typeof(TMP_Text))]
    public class FadeTextBehaviour : MonoBehaviour
    {
        public void FadeOut(float fadeTimeMultiplier)
        {
            StopAllCoroutines();
            StartCoroutine(FadeOutEnumerator(GetComponent<TMP_Text>(), fadeTimeMultiplier));
        }

        private IEnumerator FadeOutEnumerator(TMP_Text text, float fadeTimeMultiplier)
        {
            Color color = text.color;
            while (color.a > 0f)
            {
                color.a = Mathf.Max(color.a - Time.deltaTime * fadeTimeMultiplier, 0f);
                text.color = color;
                yield return null;
            }
        }
    }
}
