// Stands in for FalcoEngine's Input, ScanCode and Cursor. The state changes once a frame (Host.Frame) from what
// Host.Key, Host.Mouse and Host.Move queued, which the terminal (Terminal.cs) or a test feeds.
using System.Collections.Generic;

namespace FalcoEngine
{
    /// <summary>Only the keys the scripts read; Enter and ESCAPE are other names of Return and Escape.</summary>
    public enum ScanCode
    {
        A,
        D,
        S,
        W,
        Left,
        Right,
        Up,
        Down,
        Space,
        Return,
        Enter = Return,
        Escape,
        ESCAPE = Escape,
        KEY_L
    }

    public static class Input
    {
        static HashSet<ScanCode> held = new HashSet<ScanCode>();
        static HashSet<ScanCode> before = new HashSet<ScanCode>();
        internal static readonly HashSet<ScanCode> next = new HashSet<ScanCode>();
        static bool[] buttons = new bool[3];
        static bool[] buttonsBefore = new bool[3];
        internal static readonly bool[] nextButtons = new bool[3];
        internal static Vector2 nextMove;

        /// <summary>Mouse movement since the last frame, y up.</summary>
        public static Vector2 cursorDirection { get; private set; }

        public static bool GetKey(ScanCode key) => held.Contains(key);
        public static bool GetKeyDown(ScanCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(ScanCode key) => !held.Contains(key) && before.Contains(key);

        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !buttonsBefore[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && buttonsBefore[button];

        internal static void NextFrame()
        {
            before = held;
            held = new HashSet<ScanCode>(next);
            buttonsBefore = buttons;
            buttons = (bool[])nextButtons.Clone();
            cursorDirection = nextMove;
            nextMove = new Vector2(0, 0);
        }

        internal static void Reset()
        {
            next.Clear();
            held.Clear();
            before.Clear();
            System.Array.Clear(nextButtons);
            System.Array.Clear(buttons);
            System.Array.Clear(buttonsBefore);
            nextMove = new Vector2(0, 0);
            cursorDirection = nextMove;
        }
    }

    public static class Cursor
    {
        static bool isLocked;

        public static bool locked
        {
            get => isLocked;
            set
            {
                if (isLocked != value)
                {
                    isLocked = value;
                    Host.Print(value ? "[cursor] locked" : "[cursor] free");
                }
            }
        }

        public static bool visible { get; set; } = true;
    }
}
