// Stand-in for UnityEngine.InputSystem.Gamepad (Input System package): a gamepad with a d-pad, face,
// start/select buttons and a trigger. None is connected here, so current is null and all is empty.
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class Gamepad : InputDevice
    {
        internal Gamepad()
            : base("Gamepad", "Gamepad", "Gamepad")
        {
            dpad = new DpadControl("dpad", "D-Pad", this);
            buttonSouth = new ButtonControl("buttonSouth", "Button South", this);
            buttonWest = new ButtonControl("buttonWest", "Button West", this);
            buttonNorth = new ButtonControl("buttonNorth", "Button North", this);
            buttonEast = new ButtonControl("buttonEast", "Button East", this);
            leftTrigger = new ButtonControl("leftTrigger", "Left Trigger", this);
            startButton = new ButtonControl("start", "Start", this);
            selectButton = new ButtonControl("select", "Select", this);
        }

        /// <summary>
        /// In this stub, current is simply the last gamepad in the device list, whereas Unity's
        /// Gamepad.current is the gamepad most recently used or made current.
        /// </summary>
        public static Gamepad current => all.Count == 0 ? null : all[all.Count - 1];

        public static ReadOnlyArray<Gamepad> all => InputSystem.DevicesOfType<Gamepad>();

        public DpadControl dpad { get; }

        public ButtonControl buttonSouth { get; }

        public ButtonControl buttonWest { get; }

        public ButtonControl buttonNorth { get; }

        public ButtonControl buttonEast { get; }

        public ButtonControl leftTrigger { get; }

        public ButtonControl startButton { get; }

        public ButtonControl selectButton { get; }
    }
}
