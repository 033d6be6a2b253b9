// Stand-in for UnityEngine.InputSystem.InputControlExtensions (Input System package): IsPressed,
// IsActuated and ReadValueFromEvent.
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public static class InputControlExtensions
    {
        /// <summary>
        /// A press point of 0 means InputSettings.defaultButtonPressPoint.
        /// </summary>
        public static bool IsPressed(this InputControl control, float buttonPressPoint = 0)
        {
            if (buttonPressPoint == 0)
            {
                buttonPressPoint = InputSystem.settings.defaultButtonPressPoint;
            }

            return control.IsActuated(buttonPressPoint);
        }

        /// <summary>
        /// A threshold of 0 means any magnitude above 0.
        /// </summary>
        public static bool IsActuated(this InputControl control, float threshold = 0)
        {
            float magnitude = control.EvaluateMagnitude();
            return threshold == 0 ? magnitude > 0 : magnitude >= threshold;
        }

        /// <summary>
        /// Reads the value the control has in the given event; false when the event does not
        /// carry this control.
        /// </summary>
        public static bool ReadValueFromEvent<TValue>(this InputControl<TValue> control, InputEventPtr inputEvent, out TValue value)
            where TValue : struct
        {
            if (control is AxisControl axis && inputEvent.m_Event != null && inputEvent.m_Event.values.TryGetValue(axis, out float eventValue))
            {
                value = (TValue)(object)eventValue;
                return true;
            }

            value = default;
            return false;
        }
    }
}
