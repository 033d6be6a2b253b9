// Stand-in for UnityEngine.UI.ColorBlock (Unity UI package): the tint colors of a Selectable; the
// game reads and writes only normalColor.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }
}
