// Stand-in for UnityEngine.InputSystem.Controls.ButtonControl (Input System package): an axis that
// counts as pressed from the press point InputSettings.defaultButtonPressPoint.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : AxisControl
    {
        internal ButtonControl(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
        }

        internal float pressPointOrDefault => InputSystem.settings.defaultButtonPressPoint;

        public bool isPressed => m_Value >= pressPointOrDefault;

        public bool wasPressedThisFrame => m_PreviousValue < pressPointOrDefault && isPressed;

        public bool wasReleasedThisFrame => m_PreviousValue >= pressPointOrDefault && !isPressed;
    }
}
