// Stand-in for UnityEngine.UI.Image (Unity UI package): a colored rectangle; the game sets only its
// color and material (see Graphic).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
    }
}
