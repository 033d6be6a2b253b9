// Stand-in for UnityEngine.UI.Graphic (Unity UI package): the base of Image, Text and TMP_Text,
// with a color, a material and a RectTransform. Text set on an active object is printed to
// Engine.Output (rich-text tags removed, <br> as a new line), since that is what a player would see.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }

        public RectTransform rectTransform => (RectTransform)transform;

        internal static void Show(Component component, string text)
        {
            if (component.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text))
            {
                Engine.Output.WriteLine("[ui] " + Regex.Replace(text.Replace("<br>", "\n"), "<[^>]*>", ""));
            }
        }
    }
}
