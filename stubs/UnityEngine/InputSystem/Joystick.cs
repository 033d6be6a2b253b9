// Stand-in for UnityEngine.InputSystem.Joystick (Input System package): a joystick with a stick
// and a trigger. None is connected here, so current is null and all is empty.
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Joystick : InputDevice
    {
        internal Joystick()
            : base("Joystick", "Joystick", "Joystick")
        {
            trigger = new ButtonControl("trigger", "Trigger", this);
            stick = new StickControl("stick", "Stick", this);
        }

        public static Joystick current => all.Count == 0 ? null : all[all.Count - 1];

        public static ReadOnlyArray<Joystick> all => InputSystem.DevicesOfType<Joystick>();

        public ButtonControl trigger { get; }

        public StickControl stick { get; }
    }
}
