// Stand-in for UnityEngine.InputSystem.LowLevel.DeltaStateEvent (Input System package): the event
// kind carrying a partial state of a device; tested with InputEventPtr.IsA<DeltaStateEvent>().
namespace UnityEngine.InputSystem.LowLevel
{
    public struct DeltaStateEvent
    {
    }
}
