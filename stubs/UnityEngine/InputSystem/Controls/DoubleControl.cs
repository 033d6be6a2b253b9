// Stand-in for UnityEngine.InputSystem.Controls.DoubleControl (Input System package): a double
// value such as a touch's start time.
using System;

namespace UnityEngine.InputSystem.Controls
{
    public class DoubleControl : InputControl<double>
    {
        internal double m_Value;

        internal DoubleControl(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
        }

        public override double ReadValue()
        {
            return m_Value;
        }

        internal override float EvaluateMagnitude()
        {
            return (float)Math.Abs(m_Value);
        }
    }
}
