// Stands in for the engine window's keyboard and mouse: keys typed in the terminal (or piped in) are held for a
// moment and let go; mouse movement and buttons are on keys (see KeyMap).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace FalcoEngine
{
    internal static class Terminal
    {
        /// <summary>How long a typed key stays down: longer than the terminal's wait before it repeats a held key.</summary>
        const int HoldFrames = 42;
        const float MouseStep = 100f;

        internal const string KeyMap = "[keys] a d s w, arrows, space, enter, esc, l as typed | mouse: 8 up, 2 down, 4 left, 6 right,"
            + " z left button, x right button | tab: next shown UI button (z clicks it) | ctrl+c: leave";

        static readonly ConcurrentQueue<ConsoleKeyInfo> typed = new ConcurrentQueue<ConsoleKeyInfo>();
        static readonly Dictionary<ScanCode, long> keys = new Dictionary<ScanCode, long>();
        static readonly Dictionary<int, long> buttons = new Dictionary<int, long>();
        static bool piped;
        static volatile bool ended;
        static long endedAt = -1;

        internal static void Start()
        {
            piped = Console.IsInputRedirected;
            Thread reader = new Thread(piped ? ReadPipe : ReadKeys);
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>Piped input ends 5 seconds after its last key.</summary>
        internal static bool Done(long frame)
        {
            if (ended && typed.IsEmpty && keys.Count == 0 && buttons.Count == 0 && endedAt < 0)
            {
                endedAt = frame;
            }
            return endedAt >= 0 && frame - endedAt > 300;
        }

        /// <summary>Lets go of keys held long enough, then applies what was typed: everything at once from a
        /// keyboard, one key at a time from a pipe (a frame after the last one is let go).</summary>
        internal static void Feed(long frame)
        {
            int held = keys.Count + buttons.Count;
            foreach (KeyValuePair<ScanCode, long> key in new List<KeyValuePair<ScanCode, long>>(keys))
            {
                if (key.Value <= frame)
                {
                    Host.Key(key.Key, false);
                    keys.Remove(key.Key);
                }
            }
            foreach (KeyValuePair<int, long> button in new List<KeyValuePair<int, long>>(buttons))
            {
                if (button.Value <= frame)
                {
                    Host.Mouse(button.Key, false);
                    buttons.Remove(button.Key);
                }
            }
            if (piped && (keys.Count > 0 || buttons.Count > 0 || held > 0))
            {
                return;
            }
            while (typed.TryDequeue(out ConsoleKeyInfo info))
            {
                Handle(info, frame);
                if (piped)
                {
                    return;
                }
            }
        }

        static void Handle(ConsoleKeyInfo info, long frame)
        {
            switch (info.Key)
            {
                case ConsoleKey.Escape: Hold(ScanCode.Escape, frame); return;
                case ConsoleKey.Enter: Hold(ScanCode.Return, frame); return;
                case ConsoleKey.Tab: Host.FocusNext(); return;
                case ConsoleKey.Backspace: Host.Type("\b"); return;
                case ConsoleKey.UpArrow: Hold(ScanCode.Up, frame); return;
                case ConsoleKey.DownArrow: Hold(ScanCode.Down, frame); return;
                case ConsoleKey.LeftArrow: Hold(ScanCode.Left, frame); return;
                case ConsoleKey.RightArrow: Hold(ScanCode.Right, frame); return;
            }
            // Letters are lowered first, so a capital letter holds the same key as a small one. No
            // shift, ctrl or alt key is ever held here, whereas the engine's own keyboard reports
            // those keys too.
            switch (char.ToLowerInvariant(info.KeyChar))
            {
                case ' ': Hold(ScanCode.Space, frame); break;
                case 'a': Hold(ScanCode.A, frame); break;
                case 'd': Hold(ScanCode.D, frame); break;
                case 's': Hold(ScanCode.S, frame); break;
                case 'w': Hold(ScanCode.W, frame); break;
                case 'l': Hold(ScanCode.KEY_L, frame); break;
                // Each press moves the mouse a fixed MouseStep along one axis, where a real mouse
                // reports whatever distance it travelled.
                case '8': Host.Move(0, MouseStep); break;
                case '2': Host.Move(0, -MouseStep); break;
                case '4': Host.Move(-MouseStep, 0); break;
                case '6': Host.Move(MouseStep, 0); break;
                case 'z': Host.Mouse(0, true); buttons[0] = frame + HoldFrames; break;
                case 'x': Host.Mouse(1, true); buttons[1] = frame + HoldFrames; break;
            }
            if (!char.IsControl(info.KeyChar))
            {
                Host.Type(info.KeyChar.ToString());
            }
        }

        static void Hold(ScanCode key, long frame)
        {
            Host.Key(key, true);
            keys[key] = frame + HoldFrames;
        }

        static void ReadKeys()
        {
            while (true)
            {
                typed.Enqueue(Console.ReadKey(true));
            }
        }

        static void ReadPipe()
        {
            int c;
            while ((c = Console.In.Read()) >= 0)
            {
                if (c == 27)
                {
                    int next = Console.In.Read();
                    if (next == '[')
                    {
                        int arrow = Console.In.Read();
                        ConsoleKey key = arrow == 'A' ? ConsoleKey.UpArrow : arrow == 'B' ? ConsoleKey.DownArrow : arrow == 'C' ? ConsoleKey.RightArrow : ConsoleKey.LeftArrow;
                        typed.Enqueue(new ConsoleKeyInfo('\0', key, false, false, false));
                        continue;
                    }
                    typed.Enqueue(new ConsoleKeyInfo((char)27, ConsoleKey.Escape, false, false, false));
                    if (next < 0)
                    {
                        break;
                    }
                    c = next;
                }
                ConsoleKey plain = c == '\n' || c == '\r' ? ConsoleKey.Enter : c == '\t' ? ConsoleKey.Tab : c == 127 || c == 8 ? ConsoleKey.Backspace : 0;
                typed.Enqueue(new ConsoleKeyInfo((char)c, plain, false, false, false));
            }
            ended = true;
        }
    }
}
