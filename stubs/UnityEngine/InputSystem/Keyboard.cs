// Stand-in for UnityEngine.InputSystem.Keyboard (Input System package): the keyboard, which always
// exists. SetKey is how the start and tests press and release keys: each change queues a state
// event that InputSystem.Update hands to onEvent and applies at the next Engine.Frame; pressing a
// key that types a character (letter as lower case, digit, space, tab, enter, backspace) also
// sends that character to onTextInput then.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public class Keyboard : InputDevice
    {
        private readonly Dictionary<Key, ButtonControl> m_Keys = new Dictionary<Key, ButtonControl>();

        internal readonly HashSet<Key> m_HeldKeys = new HashSet<Key>();

        internal readonly Queue<char> m_PendingText = new Queue<char>();

        internal Keyboard()
            : base("Keyboard", "Keyboard", "Keyboard")
        {
            foreach (Key key in Enum.GetValues<Key>())
            {
                // Key.UpArrow is the control "upArrow" shown as "Up Arrow"; Key.Digit1 is shown as "1".
                string keyName = key.ToString();
                string displayName = keyName.StartsWith("Digit") ? keyName.Substring(5) : Regex.Replace(keyName, "(?<=[a-z])(?=[A-Z])", " ");
                m_Keys[key] = new ButtonControl(char.ToLowerInvariant(keyName[0]) + keyName.Substring(1), displayName, this);
            }
        }

        public static Keyboard current
        {
            get
            {
                var keyboards = InputSystem.DevicesOfType<Keyboard>();
                return keyboards[keyboards.Count - 1];
            }
        }

        public event Action<char> onTextInput;

        public ButtonControl aKey => m_Keys[Key.A];

        public ButtonControl cKey => m_Keys[Key.C];

        public ButtonControl dKey => m_Keys[Key.D];

        public ButtonControl sKey => m_Keys[Key.S];

        public ButtonControl tKey => m_Keys[Key.T];

        public ButtonControl xKey => m_Keys[Key.X];

        public ButtonControl enterKey => m_Keys[Key.Enter];

        public ButtonControl escapeKey => m_Keys[Key.Escape];

        public ButtonControl spaceKey => m_Keys[Key.Space];

        public ButtonControl backspaceKey => m_Keys[Key.Backspace];

        public ButtonControl f5Key => m_Keys[Key.F5];

        public ButtonControl f8Key => m_Keys[Key.F8];

        public ButtonControl upArrowKey => m_Keys[Key.UpArrow];

        public ButtonControl downArrowKey => m_Keys[Key.DownArrow];

        public ButtonControl leftArrowKey => m_Keys[Key.LeftArrow];

        public ButtonControl rightArrowKey => m_Keys[Key.RightArrow];

        /// <summary>
        /// Presses or releases a key. A change queues a state event holding every key's state;
        /// setting a key to the state it already has queues nothing.
        /// </summary>
        public void SetKey(Key key, bool down)
        {
            if (down ? !m_HeldKeys.Add(key) : !m_HeldKeys.Remove(key))
            {
                return;
            }

            var values = new Dictionary<AxisControl, float>();
            foreach (var pair in m_Keys)
            {
                values[pair.Value] = m_HeldKeys.Contains(pair.Key) ? 1 : 0;
            }

            InputSystem.QueueEvent(new InputEventData(typeof(StateEvent), this, values));

            char? character = key switch
            {
                >= Key.A and <= Key.Z => (char)('a' + (key - Key.A)),
                >= Key.Digit1 and <= Key.Digit9 => (char)('1' + (key - Key.Digit1)),
                Key.Digit0 => '0',
                Key.Space => ' ',
                Key.Tab => '\t',
                Key.Enter => '\n',
                Key.Backspace => '\b',
                _ => null
            };
            if (down && character.HasValue)
            {
                m_PendingText.Enqueue(character.Value);
            }
        }

        internal void SendPendingText()
        {
            while (m_PendingText.Count > 0)
            {
                char character = m_PendingText.Dequeue();
                onTextInput?.Invoke(character);
            }
        }
    }
}
