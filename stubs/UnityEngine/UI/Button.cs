// Stand-in for UnityEngine.UI.Button (Unity UI package): a Selectable whose clicks run the
// listeners of onClick (a scene builder adds them; the start or a test clicks with onClick.Invoke()).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }
}
