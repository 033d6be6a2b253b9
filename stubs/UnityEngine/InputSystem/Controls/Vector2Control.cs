// Stand-in for UnityEngine.InputSystem.Controls.Vector2Control (Input System package): a 2D value
// made of an x and a y axis.
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl<Vector2>
    {
        internal Vector2Control(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
            x = new AxisControl("x", "X", this);
            y = new AxisControl("y", "Y", this);
        }

        public AxisControl x { get; }

        public AxisControl y { get; }

        public override Vector2 ReadValue()
        {
            return new Vector2(x.ReadValue(), y.ReadValue());
        }

        internal override float EvaluateMagnitude()
        {
            float vx = x.ReadValue();
            float vy = y.ReadValue();
            return (float)System.Math.Sqrt(vx * vx + vy * vy);
        }
    }
}
