// Stand-in for UnityEngine.InputSystem.Controls.DpadControl (Input System package): a d-pad with
// its four direction buttons.
namespace UnityEngine.InputSystem.Controls
{
    public class DpadControl : Vector2Control
    {
        internal DpadControl(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
            // These buttons are not linked to x and y, unlike Unity, where the buttons and axes
            // read the same state.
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
