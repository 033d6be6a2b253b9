using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Sor2NewEra.Start
{
    /// <summary>
    /// The game's start: builds the scenes, loads the boot scene and runs a frame every 1/60 s, pressing the keys
    /// typed on the terminal. A terminal gives no key releases, so a typed key is held for a few frames. Ctrl+B
    /// clicks the button on screen (Ctrl+N chooses the next one); Ctrl+F clicks into the next input field shown,
    /// which then takes the typed characters until Enter or Esc; Ctrl+Q or F10 quits.
    /// </summary>
    public static class Program
    {
        private const int HeldFrames = 10;

        private static readonly BlockingCollection<ConsoleKeyInfo> typed = new BlockingCollection<ConsoleKeyInfo>();
        private static readonly Dictionary<Key, int> held = new Dictionary<Key, int>();
        // The button Ctrl+B clicks, chosen with Ctrl+N; while it is not shown, the first shown one.
        private static Button chosenButton;
        // The input field being typed into, as a click into it would select it.
        private static TMP_InputField typingField;

        public static void Main()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(0);

            // One reader owns the terminal; a file dialog's ReadLine takes its line from the same typed keys.
            TextReader input = Console.In;
            new Thread(() => ReadTerminal(input)) { IsBackground = true }.Start();
            Console.SetIn(new TypedLineReader());
            Console.WriteLine("[start] arrows move, A S D C X fight, Enter = Start, Esc = Back, Ctrl+B clicks the button shown, Ctrl+N chooses the next, Ctrl+F types into the next field shown, Ctrl+Q or F10 quits");

            Stopwatch clock = Stopwatch.StartNew();
            string shownButtons = "";
            string shownFields = "";
            for (long frame = 1; !typed.IsCompleted; frame++)
            {
                while (typed.TryTake(out ConsoleKeyInfo info))
                {
                    if (info.Key == ConsoleKey.F10 || IsControl(info, ConsoleKey.Q))
                    {
                        return;
                    }
                    if (IsControl(info, ConsoleKey.B))
                    {
                        // What follows a click may be a file dialog's answer: it stays for the dialog.
                        ChosenButton()?.onClick.Invoke();
                        break;
                    }
                    if (IsControl(info, ConsoleKey.N))
                    {
                        chosenButton = Next(Scenes.Buttons.Where(IsShown), ChosenButton());
                        Console.WriteLine(chosenButton == null ? "[button] none shown" : "[button] " + chosenButton.name + " (Ctrl+B clicks it)");
                        continue;
                    }
                    if (IsControl(info, ConsoleKey.F))
                    {
                        typingField = Next(Scenes.InputFields.Where(IsShown), typingField);
                        Console.WriteLine(typingField == null ? "[typing] no field shown" : "[typing] " + typingField.name + ": \"" + typingField.text + "\" (Enter or Esc ends)");
                        continue;
                    }
                    if (typingField != null && (info.Modifiers & ConsoleModifiers.Control) == 0 && Type(info))
                    {
                        continue;
                    }
                    Press(info.Key);
                }

                Engine.Frame();

                foreach (Key key in held.Keys.ToArray())
                {
                    if (--held[key] == 0)
                    {
                        held.Remove(key);
                        Keyboard.current.SetKey(key, false);
                    }
                }
                Scenes.Buttons.RemoveAll(button => button == null);
                Scenes.InputFields.RemoveAll(field => field == null);
                Announce("buttons", Scenes.Buttons.Where(IsShown).Select(button => button.name), ref shownButtons, " (Ctrl+B clicks the first, Ctrl+N chooses another)");
                Announce("fields", Scenes.InputFields.Where(IsShown).Select(field => field.name), ref shownFields, " (Ctrl+F types into the next)");
                if (typingField != null && !IsShown(typingField))
                {
                    typingField = null;
                }

                long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)wait);
                }
            }
        }

        private static Button ChosenButton() => chosenButton != null && IsShown(chosenButton) ? chosenButton : Scenes.Buttons.FirstOrDefault(IsShown);

        private static bool IsShown(Selectable selectable) => selectable.interactable && selectable.gameObject.activeInHierarchy;

        // The one after this one among those shown, from the first again after the last; null when none is shown.
        private static T Next<T>(IEnumerable<T> shown, T current) where T : class
        {
            T[] all = shown.ToArray();
            return all.Length == 0 ? null : all[(Array.IndexOf(all, current) + 1) % all.Length];
        }

        private static void Announce(string list, IEnumerable<string> names, ref string shown, string hint)
        {
            string now = string.Join(", ", names);
            if (now != shown)
            {
                shown = now;
                Console.WriteLine("[" + list + "] " + (now.Length > 0 ? now + hint : "none"));
            }
        }

        // A key typed into the field being typed into: true when the field took it. Enter and Esc end the typing;
        // Enter is pressed too, so a screen that accepts on Start takes what was typed.
        private static bool Type(ConsoleKeyInfo info)
        {
            if (info.Key == ConsoleKey.Enter || info.Key == ConsoleKey.Escape)
            {
                Console.WriteLine("[typing] " + typingField.name + ": \"" + typingField.text + "\"");
                typingField = null;
                return info.Key == ConsoleKey.Escape;
            }
            if (info.Key == ConsoleKey.Backspace)
            {
                typingField.text = typingField.text.Length > 0 ? typingField.text[..^1] : "";
            }
            else if (!char.IsControl(info.KeyChar))
            {
                typingField.text += info.KeyChar;
            }
            return true;
        }

        private static bool IsControl(ConsoleKeyInfo info, ConsoleKey key) => info.Key == key && (info.Modifiers & ConsoleModifiers.Control) != 0;

        private static void Press(ConsoleKey consoleKey)
        {
            Key? key = consoleKey switch
            {
                >= ConsoleKey.A and <= ConsoleKey.Z => Key.A + (consoleKey - ConsoleKey.A),
                ConsoleKey.D0 => Key.Digit0,
                >= ConsoleKey.D1 and <= ConsoleKey.D9 => Key.Digit1 + (consoleKey - ConsoleKey.D1),
                >= ConsoleKey.F1 and <= ConsoleKey.F12 => Key.F1 + (consoleKey - ConsoleKey.F1),
                ConsoleKey.Spacebar => Key.Space,
                ConsoleKey.Enter => Key.Enter,
                ConsoleKey.Tab => Key.Tab,
                ConsoleKey.Escape => Key.Escape,
                ConsoleKey.Backspace => Key.Backspace,
                ConsoleKey.LeftArrow => Key.LeftArrow,
                ConsoleKey.RightArrow => Key.RightArrow,
                ConsoleKey.UpArrow => Key.UpArrow,
                ConsoleKey.DownArrow => Key.DownArrow,
                _ => null
            };
            if (key.HasValue)
            {
                Keyboard.current.SetKey(key.Value, true);
                held[key.Value] = HeldFrames;
            }
        }

        // A terminal gives keys; piped input gives characters, read as the keys that type them.
        private static void ReadTerminal(TextReader input)
        {
            if (!Console.IsInputRedirected)
            {
                while (true)
                {
                    typed.Add(Console.ReadKey(true));
                }
            }
            for (int c = input.Read(); c >= 0; c = input.Read())
            {
                char ch = (char)c;
                ConsoleKey key = ch switch
                {
                    '\n' or '\r' => ConsoleKey.Enter,
                    '\t' => ConsoleKey.Tab,
                    '\b' or '\x7f' => ConsoleKey.Backspace,
                    '\x1b' => ConsoleKey.Escape,
                    ' ' => ConsoleKey.Spacebar,
                    >= '\x01' and <= '\x1a' => ConsoleKey.A + (ch - 1),
                    >= 'a' and <= 'z' => ConsoleKey.A + (ch - 'a'),
                    >= 'A' and <= 'Z' => ConsoleKey.A + (ch - 'A'),
                    >= '0' and <= '9' => ConsoleKey.D0 + (ch - '0'),
                    _ => 0
                };
                typed.Add(new ConsoleKeyInfo(ch, key, false, false, ch >= '\x01' && ch <= '\x1a' && key >= ConsoleKey.A));
            }
            typed.CompleteAdding();
        }

        // Console.In while the start runs: a line is read from the typed keys, echoed as it is typed.
        private sealed class TypedLineReader : TextReader
        {
            public override string ReadLine()
            {
                StringBuilder line = new StringBuilder();
                foreach (ConsoleKeyInfo info in typed.GetConsumingEnumerable())
                {
                    if (info.Key == ConsoleKey.Enter)
                    {
                        Console.WriteLine();
                        return line.ToString();
                    }
                    if (info.Key == ConsoleKey.Backspace && line.Length > 0)
                    {
                        line.Length--;
                        Console.Write("\b \b");
                    }
                    else if (!char.IsControl(info.KeyChar))
                    {
                        line.Append(info.KeyChar);
                        Console.Write(info.KeyChar);
                    }
                }
                return line.Length > 0 ? line.ToString() : null;
            }
        }
    }
}
