// Stand-in for UnityEngine.UI.Selectable (Unity UI package): the base of Button and TMP_InputField,
// with interactable and its tint colors (normal color white by default).
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
    }
}
