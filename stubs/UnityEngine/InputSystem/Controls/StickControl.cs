// Stand-in for UnityEngine.InputSystem.Controls.StickControl (Input System package): a stick with
// its four directions readable as buttons.
namespace UnityEngine.InputSystem.Controls
{
    public class StickControl : Vector2Control
    {
        internal StickControl(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
            up = new ButtonControl("up", "Up", this);
            down = new ButtonControl("down", "Down", this);
            left = new ButtonControl("left", "Left", this);
            right = new ButtonControl("right", "Right", this);
        }

        public ButtonControl up { get; }

        public ButtonControl down { get; }

        public ButtonControl left { get; }

        public ButtonControl right { get; }
    }
}
