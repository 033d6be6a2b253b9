// Stand-in for UnityEngine.InputSystem.InputSystem (Input System package): the connected devices
// (a keyboard always), the settings, and the event queue. Update, called by Engine.Frame first
// each frame, hands each queued event to onEvent and then applies it to its device unless a
// listener marked it handled; then the typed characters go to Keyboard.onTextInput.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> s_Devices = new List<InputDevice> { new Keyboard() };

        private static readonly Queue<InputEventData> s_Events = new Queue<InputEventData>();

        public static event Action<InputEventPtr, InputDevice> onEvent;

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static InputSettings settings { get; } = new InputSettings();

        public static ReadOnlyArray<InputDevice> devices => new ReadOnlyArray<InputDevice>(s_Devices.ToArray());

        /// <summary>
        /// Finds a control by its path, such as "/Keyboard/a"; paths are not case-sensitive.
        /// </summary>
        public static InputControl FindControl(string path)
        {
            return s_Devices.SelectMany(device => device.m_Controls)
                .FirstOrDefault(control => string.Equals(control.path, path, StringComparison.OrdinalIgnoreCase));
        }

        internal static ReadOnlyArray<TDevice> DevicesOfType<TDevice>()
            where TDevice : InputDevice
        {
            return new ReadOnlyArray<TDevice>(s_Devices.OfType<TDevice>().ToArray());
        }

        internal static void QueueEvent(InputEventData inputEvent)
        {
            s_Events.Enqueue(inputEvent);
        }

        internal static void Update()
        {
            foreach (var axis in s_Devices.SelectMany(device => device.m_Controls).OfType<AxisControl>())
            {
                axis.m_PreviousValue = axis.m_Value;
            }

            while (s_Events.Count > 0)
            {
                var inputEvent = s_Events.Dequeue();
                onEvent?.Invoke(new InputEventPtr(inputEvent), inputEvent.device);

                if (inputEvent.handled)
                {
                    continue;
                }

                foreach (var value in inputEvent.values)
                {
                    value.Key.m_Value = value.Value;
                }
            }

            foreach (var keyboard in s_Devices.OfType<Keyboard>())
            {
                keyboard.SendPendingText();
            }
        }

        /// <summary>
        /// Engine.Reset: drops listeners and queued events and releases every control.
        /// </summary>
        internal static void Reset()
        {
            onEvent = null;
            onDeviceChange = null;
            s_Events.Clear();

            foreach (var device in s_Devices)
            {
                if (device is Keyboard keyboard)
                {
                    keyboard.m_HeldKeys.Clear();
                    keyboard.m_PendingText.Clear();
                }

                foreach (var axis in device.m_Controls.OfType<AxisControl>())
                {
                    axis.m_Value = 0;
                    axis.m_PreviousValue = 0;
                }
            }
        }
    }
}
