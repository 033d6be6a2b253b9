// Stand-in for UnityEngine.InputSystem.LowLevel.InputEventPtr (Input System package): a handle to
// one queued input event, handed to InputSystem.onEvent listeners. An event marked handled is not
// applied to its device's state.
using System.Collections.Generic;

namespace UnityEngine.InputSystem.LowLevel
{
    public struct InputEventPtr
    {
        internal readonly InputEventData m_Event;

        internal InputEventPtr(InputEventData inputEvent)
        {
            m_Event = inputEvent;
        }

        public bool handled
        {
            get => m_Event.handled;
            set => m_Event.handled = value;
        }

        public bool IsA<TOtherEvent>()
            where TOtherEvent : struct
        {
            return m_Event != null && m_Event.type == typeof(TOtherEvent);
        }
    }

    /// <summary>
    /// One event in the queue: the device it is for, its kind (StateEvent or DeltaStateEvent), and
    /// the value of each control it carries.
    /// </summary>
    internal sealed class InputEventData
    {
        public readonly System.Type type;
        public readonly InputDevice device;
        public readonly Dictionary<Controls.AxisControl, float> values;
        public bool handled;

        public InputEventData(System.Type type, InputDevice device, Dictionary<Controls.AxisControl, float> values)
        {
            this.type = type;
            this.device = device;
            this.values = values;
        }
    }
}
