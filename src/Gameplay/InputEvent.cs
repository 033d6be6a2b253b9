/*
 * Holds one frame's state for eleven buttons, each an InputEventState flag value. Write packs the
 * buttons into three bytes: eight in a 16-bit field and three in a byte, two bits each, and Read
 * reverses that layout. Merge ORs flags together so nothing either event set is lost.
 * SetIfNotUnchanged overlays only the fields the other event changed. The extension methods test
 * whether a state contains the Pressed or Released flags.
 */
using System;
using System.IO;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public class InputEvent
    {
        public InputEventState up;
        public InputEventState down;
        public InputEventState left;
        public InputEventState right;
        public InputEventState a;
        public InputEventState b;
        public InputEventState c;
        public InputEventState x;
        public InputEventState y;
        public InputEventState z;
        public InputEventState start;

        public void Write(BinaryWriter writer)
        {
            // Each state is masked to two bits and shifted into its own pair of bits. For example,
            // up = 1 and down = 2 give 1 + (2 << 2) = 9. Bits above the low two of any state are
            // not kept.
            short inputField = (short)(
                ((int)up & 0x03) +
                (((int)down & 0x03) << 2) +
                (((int)left & 0x03) << 4) +
                (((int)right & 0x03) << 6) +
                (((int)a & 0x03) << 8) +
                (((int)b & 0x03) << 10) +
                (((int)c & 0x03) << 12) +
                (((int)x & 0x03) << 14));
            byte secondaryInputField =
                (byte)(((int)y & 0x03) +
                (((int)z & 0x03) << 2) +
                (((int)start & 0x03) << 4));
            // The short is written before the byte, three bytes in total. Read must consume them
            // in the same order.
            writer.Write(inputField);
            writer.Write(secondaryInputField);
        }

        public void Read(BinaryReader reader)
        {
            short inputField = reader.ReadInt16();
            byte secondaryInputField = reader.ReadByte();
            // x sits in the top two bits, so the short can be negative. Masking after the shift
            // still recovers the two bits.
            up = (InputEventState)(inputField & 0x03);
            down = (InputEventState)((inputField >> 2) & 0x03);
            left = (InputEventState)((inputField >> 4) & 0x03);
            right = (InputEventState)((inputField >> 6) & 0x03);
            a = (InputEventState)((inputField >> 8) & 0x03);
            b = (InputEventState)((inputField >> 10) & 0x03);
            c = (InputEventState)((inputField >> 12) & 0x03);
            x = (InputEventState)((inputField >> 14) & 0x03);
            y = (InputEventState)(secondaryInputField & 0x03);
            z = (InputEventState)((secondaryInputField >> 2) & 0x03);
            start = (InputEventState)((secondaryInputField >> 4) & 0x03);
        }

        public InputEvent()
        {
        }

        public InputEvent(BinaryReader reader)
        {
            Read(reader);
        }

        public void Merge(InputEvent other)
        {
            Merge(ref up, other.up);
            Merge(ref down, other.down);
            Merge(ref left, other.left);
            Merge(ref right, other.right);
            Merge(ref a, other.a);
            Merge(ref b, other.b);
            Merge(ref c, other.c);
            Merge(ref x, other.x);
            Merge(ref y, other.y);
            Merge(ref z, other.z);
            Merge(ref start, other.start);
        }

        public void SetIfNotUnchanged(InputEvent other)
        {
            SetIfNotUnchanged(ref up, other.up);
            SetIfNotUnchanged(ref down, other.down);
            SetIfNotUnchanged(ref left, other.left);
            SetIfNotUnchanged(ref right, other.right);
            SetIfNotUnchanged(ref a, other.a);
            SetIfNotUnchanged(ref b, other.b);
            SetIfNotUnchanged(ref c, other.c);
            SetIfNotUnchanged(ref x, other.x);
            SetIfNotUnchanged(ref y, other.y);
            SetIfNotUnchanged(ref z, other.z);
            SetIfNotUnchanged(ref start, other.start);
        }

        void SetIfNotUnchanged(ref InputEventState state, InputEventState otherState)
        {
            // Fields that are Unchanged in the other event keep the value they already have.
            state = otherState == InputEventState.Unchanged ? state : otherState;
        }

        void Merge(ref InputEventState state, InputEventState otherState)
        {
            // Flags accumulate through bitwise OR, so a merged state keeps every bit either event
            // had set.
            state = state | otherState;
        }

        public bool IsEmpty()
        {
            // An event is empty only when no field has any bit set.
            return (up | down | left | right | a | b | c | x | y | z | start) == 0;
        }
    }

    public static class InputEventStateExtensions
    {
        public static bool GotPressed(this InputEventState state) => Is(state, InputEventState.Pressed);

        public static bool GotReleased(this InputEventState state) => Is(state, InputEventState.Released);

        /// <summary>
        /// True only when every bit of compareState is present, so a merged state can report both a
        /// press and a release.
        /// </summary>
        static bool Is(this InputEventState state, InputEventState compareState) => (state & compareState) == compareState;
    }
}
