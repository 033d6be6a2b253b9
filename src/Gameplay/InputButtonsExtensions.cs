/*
 * Turns per-button press and release events into an InputButtons bit set and answers held-state
 * queries by button number. Apply is called with each event, and ClearPresses strips the one-frame
 * edge bits while keeping Hold bits. A press therefore shows as an edge bit only until the next
 * ClearPresses.
 */
namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Each button has an edge bit (Up, A, ...) set on press that ClearPresses drops the next frame,
    /// and a Hold bit set on press and cleared on release.
    /// </summary>
    public static class InputButtonsExtensions
    {
        /// <summary>
        /// Only Hold bits and whatever is in exceptions survive; passing an edge flag such as
        /// InputButtons.A as an exception keeps that press for another frame, while the default of
        /// 0 clears every edge bit.
        /// </summary>
        public static void ClearPresses(ref this InputButtons buttons, InputButtons exceptions = 0)
        {
            buttons &= InputButtons.HoldUp |
                       InputButtons.HoldDown |
                       InputButtons.HoldLeft |
                       InputButtons.HoldRight |
                       InputButtons.HoldB |
                       InputButtons.HoldC |
                       InputButtons.HoldA |
                       InputButtons.HoldStart | exceptions;
        }

        /// <summary>
        /// Tests Hold bits, not edge bits, so it is true for every frame the button stays down. IDs
        /// 0 to 6 map to Up, Down, Left, Right, A, B and C, and 9 maps to Start; 7, 8 and any other
        /// ID give false.
        /// </summary>
        public static bool IsPressed(in InputButtons buttons, int buttonId)
        {
            switch (buttonId)
            {
                case 0: return buttons.HasFlag(InputButtons.HoldUp);
                case 1: return buttons.HasFlag(InputButtons.HoldDown);
                case 2: return buttons.HasFlag(InputButtons.HoldLeft);
                case 3: return buttons.HasFlag(InputButtons.HoldRight);
                case 4: return buttons.HasFlag(InputButtons.HoldA);
                case 5: return buttons.HasFlag(InputButtons.HoldB);
                case 6: return buttons.HasFlag(InputButtons.HoldC);
                case 9: return buttons.HasFlag(InputButtons.HoldStart);
                default: return false;
            }
        }

        /// <summary>
        /// Each button is handled on its own: a press sets both its edge and Hold bits, and a
        /// release clears only Hold, leaving any edge bit for ClearPresses.
        /// </summary>
        public static void Apply(ref this InputButtons buttons, InputEvent inputEvent)
        {
            // Press is applied before release, so an event that both presses and releases a button
            // in one step leaves only the edge bit set.
            if (inputEvent.up.GotPressed())
                buttons |= InputButtons.Up | InputButtons.HoldUp;
            if (inputEvent.up.GotReleased())
                buttons &= ~InputButtons.HoldUp;
            if (inputEvent.down.GotPressed())
                buttons |= InputButtons.Down | InputButtons.HoldDown;
            if (inputEvent.down.GotReleased())
                buttons &= ~InputButtons.HoldDown;
            if (inputEvent.left.GotPressed())
                buttons |= InputButtons.Left | InputButtons.HoldLeft;
            if (inputEvent.left.GotReleased())
                buttons &= ~InputButtons.HoldLeft;
            if (inputEvent.right.GotPressed())
                buttons |= InputButtons.Right | InputButtons.HoldRight;
            if (inputEvent.right.GotReleased())
                buttons &= ~InputButtons.HoldRight;
            if (inputEvent.a.GotPressed())
                buttons |= InputButtons.A | InputButtons.HoldA;
            if (inputEvent.a.GotReleased())
                buttons &= ~InputButtons.HoldA;
            if (inputEvent.b.GotPressed())
                buttons |= InputButtons.B | InputButtons.HoldB;
            if (inputEvent.b.GotReleased())
                buttons &= ~InputButtons.HoldB;
            if (inputEvent.c.GotPressed())
                buttons |= InputButtons.C | InputButtons.HoldC;
            if (inputEvent.c.GotReleased())
                buttons &= ~InputButtons.HoldC;
            if (inputEvent.start.GotPressed())
                buttons |= InputButtons.Start | InputButtons.HoldStart;
            if (inputEvent.start.GotReleased())
                buttons &= ~InputButtons.HoldStart;
        }
    }
}
