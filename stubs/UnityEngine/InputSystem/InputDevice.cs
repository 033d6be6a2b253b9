// Stand-in for UnityEngine.InputSystem.InputDevice, InputDeviceChange and InputDeviceDescription
// (Input System package): a device is the root control holding all of its controls.
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// A device whose controls sit in m_Controls; it counts as added only while InputSystem.devices
    /// lists it.
    /// </summary>
    public class InputDevice : InputControl
    {
        internal readonly List<InputControl> m_Controls = new List<InputControl>();

        internal InputDevice(string name, string displayName, string deviceClass)
            : base(name, displayName, null)
        {
            description = new InputDeviceDescription { deviceClass = deviceClass };
        }

        public ReadOnlyArray<InputControl> allControls => new ReadOnlyArray<InputControl>(m_Controls.ToArray());

        public bool added => InputSystem.devices.IndexOf(device => device == this) >= 0;

        public bool enabled { get; internal set; } = true;

        public InputDeviceDescription description { get; }
    }

    public struct InputDeviceDescription
    {
        public string deviceClass { get; set; }
    }

    public enum InputDeviceChange
    {
        Added,
        Removed
    }
}
