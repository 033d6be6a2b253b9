// Stand-in for UnityEngine.InputSystem.LowLevel.StateEvent (Input System package): the event kind
// carrying a full state snapshot of a device; tested with InputEventPtr.IsA<StateEvent>().
namespace UnityEngine.InputSystem.LowLevel
{
    public struct StateEvent
    {
    }
}
