// Stand-in for UnityEngine.InputSystem.Controls.AxisControl (Input System package): a float
// control; the value of the previous frame is kept for the pressed/released-this-frame checks.
using System;

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float m_Value;

        internal float m_PreviousValue;

        internal AxisControl(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
        }

        public override float ReadValue()
        {
            return m_Value;
        }

        internal override float EvaluateMagnitude()
        {
            return Math.Abs(m_Value);
        }
    }
}
