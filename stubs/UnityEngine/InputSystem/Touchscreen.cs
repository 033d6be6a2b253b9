// Stand-in for UnityEngine.InputSystem.Touchscreen (Input System package): a touchscreen with its
// primary touch and ten touches. None is connected here, so current is null.
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Touchscreen : InputDevice
    {
        internal Touchscreen()
            : base("Touchscreen", "Touchscreen", "Touchscreen")
        {
            primaryTouch = new TouchControl("primaryTouch", "Primary Touch", this);
            var touchControls = new TouchControl[10];
            for (int i = 0; i < touchControls.Length; i++)
            {
                touchControls[i] = new TouchControl("touch" + i, "Touch #" + i, this);
            }

            touches = new ReadOnlyArray<TouchControl>(touchControls);
        }

        public static Touchscreen current
        {
            get
            {
                var touchscreens = InputSystem.DevicesOfType<Touchscreen>();
                return touchscreens.Count == 0 ? null : touchscreens[touchscreens.Count - 1];
            }
        }

        public TouchControl primaryTouch { get; }

        public ReadOnlyArray<TouchControl> touches { get; }
    }
}
