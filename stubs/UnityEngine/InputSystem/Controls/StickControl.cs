// Stand-in for UnityEngine.InputSystem.Controls.StickControl (Input System package): a stick with
// its four directions readable as buttons, as on a d-pad.
namespace UnityEngine.InputSystem.Controls
{
    public class StickControl : DpadControl
    {
        internal StickControl(string name, string displayName, InputControl parent)
            : base(name, displayName, parent)
        {
        }
    }
}
