// Stand-in for UnityEngine.InputSystem.Controls.TouchControl (Input System package): one touch of
// a touchscreen with its press, position, start position and start time.
namespace UnityEngine.InputSystem.Controls
{
    public class TouchControl : InputControl
    {
        internal TouchControl(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
            press = new ButtonControl("press", "Press", this);
            position = new Vector2Control("position", "Position", this);
            startPosition = new Vector2Control("startPosition", "Start Position", this);
            startTime = new DoubleControl("startTime", "Start Time", this);
        }

        internal ButtonControl press { get; }

        public Vector2Control position { get; }

        public Vector2Control startPosition { get; }

        public DoubleControl startTime { get; }

        public bool isInProgress => press.isPressed;

        internal override float EvaluateMagnitude()
        {
            return press.EvaluateMagnitude();
        }
    }
}
