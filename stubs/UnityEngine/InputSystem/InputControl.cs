// Stand-in for UnityEngine.InputSystem.InputControl and InputControl<TValue> (Input System
// package): a named control of a device, addressed by a path such as "/Keyboard/a".
namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        private readonly InputDevice m_Device;

        internal InputControl(string name, string displayName, InputControl parent)
        {
            this.name = name;
            this.displayName = displayName;
            m_Device = parent == null ? (InputDevice)this : parent.device;
            path = (parent == null ? "" : parent.path) + "/" + name;
            if (parent != null)
            {
                m_Device.m_Controls.Add(this);
            }
        }

        public string name { get; }

        public string displayName { get; }

        public string path { get; }

        public InputDevice device => m_Device;

        public bool noisy { get; internal set; }

        public bool synthetic { get; internal set; }

        /// <summary>
        /// How far the control is from rest; -1 for controls that have no magnitude (devices).
        /// </summary>
        internal virtual float EvaluateMagnitude()
        {
            return -1;
        }
    }

    public abstract class InputControl<TValue> : InputControl
        where TValue : struct
    {
        internal InputControl(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
        }

        public abstract TValue ReadValue();
    }
}
