// Stand-in for UnityEngine.InputSystem.InputSettings (Input System package): the press point a
// button must reach to count as pressed.
namespace UnityEngine.InputSystem
{
    public class InputSettings
    {
        public float defaultButtonPressPoint { get; set; } = 0.5f;
    }
}
