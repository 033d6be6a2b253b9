// Stands in for the FalcoEngine player (the part of the engine that opens scene files and runs frames):
// scenes are registered as builders in code, Host.Frame runs one frame, Host.Run runs them from the terminal.
// Tests drive it with Key, Mouse, Move, Type, Click and Frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace FalcoEngine
{
    public static class Host
    {
        internal const float FrameSeconds = 1f / 60f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool quitting;
        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();
        static bool quiet;
        static string lastLine;
        static int repeats;
        static UIElement focus;

        /// <summary>Where everything a player would see is printed.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>Application.Quit was called.</summary>
        public static bool Quitting => quitting;

        public static void AddScene(string path, Action build)
        {
            SceneManager.builders[path] = build;
        }

        public static void Key(ScanCode key, bool down)
        {
            if (down)
            {
                Input.next.Add(key);
            }
            else
            {
                Input.next.Remove(key);
            }
        }

        /// <summary>0 left, 1 right.</summary>
        public static void Mouse(int button, bool down)
        {
            Input.nextButtons[button] = down;
        }

        /// <summary>Mouse movement for the next frame, y up.</summary>
        public static void Move(float dx, float dy)
        {
            Input.nextMove = new Vector2(Input.nextMove.x + dx, Input.nextMove.y + dy);
        }

        /// <summary>Typed into the first shown TextInput.</summary>
        public static void Type(string text)
        {
            foreach (GameObject gameObject in objects)
            {
                TextInput input = gameObject.GetComponent<TextInput>();
                if (input != null && input.clickable)
                {
                    input.text = text == "\b" ? input.text.Substring(0, Math.Max(0, input.text.Length - 1)) : input.text + text;
                    return;
                }
            }
        }

        /// <summary>Left click on the shown UI element of the object with this name.</summary>
        public static void Click(string name)
        {
            UIElement element = GameObject.Find(name)?.GetComponent<UIElement>();
            if (element != null && element.clickable)
            {
                element.MouseUp(0);
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Input.NextFrame();
            if (focus != null && !focus.clickable)
            {
                focus = null;
            }
            if (focus != null && Input.GetMouseButtonUp(0))
            {
                focus.MouseUp(0);
            }
            // One list for the frame: scripts added during it are not started, so they wait for the next frame anyway.
            List<MonoBehaviour> scripts = Scripts();
            foreach (MonoBehaviour script in scripts)
            {
                if (!script.started)
                {
                    script.started = true;
                    Call(script, "Start");
                }
            }
            if (quiet)
            {
                quiet = false;
                PrintShown();
            }
            foreach (MonoBehaviour script in scripts)
            {
                if (script.started && script.enabled && !script.gameObject.destroyed)
                {
                    Call(script, "Update");
                }
            }
            if (Time.timeScale > 0)
            {
                foreach (MonoBehaviour script in scripts)
                {
                    if (script.started && script.enabled && !script.gameObject.destroyed)
                    {
                        Call(script, "FixedUpdate");
                    }
                }
                Physics.Step(FrameSeconds * Time.timeScale);
            }
            foreach (GameObject gameObject in objects.ToArray())
            {
                gameObject.GetComponent<VideoPlayer>()?.Advance(FrameSeconds);
            }
            foreach (GameObject gameObject in objects.FindAll(o => o.destroyed))
            {
                Print("[removed] " + gameObject.name);
            }
            objects.RemoveAll(o => o.destroyed);
            if (SceneManager.pending != null)
            {
                Load();
            }
        }

        /// <summary>Opens the scene named on the command line (else the one already asked for) and runs frames
        /// at 60 a second with keys from the terminal until Application.Quit or Ctrl+C.</summary>
        public static void Run()
        {
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                if (!SceneManager.builders.ContainsKey(args[1]))
                {
                    Print("[host] no scene " + args[1] + "; scenes: " + string.Join(", ", SceneManager.builders.Keys));
                    return;
                }
                SceneManager.pending = args[1];
            }
            Print(Terminal.KeyMap);
            bool stop = false;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop = true;
            };
            Terminal.Start();
            Stopwatch clock = Stopwatch.StartNew();
            for (long frame = 0; !quitting && !stop && !Terminal.Done(frame); frame++)
            {
                Terminal.Feed(frame);
                Frame();
                int wait = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    System.Threading.Thread.Sleep(wait);
                }
            }
            PlayerPrefs.Save();
            Flush();
        }

        /// <summary>Empties the world, the scenes, the input and the loaded PlayerPrefs (read again from
        /// FALCO_DATA_DIR on next use).</summary>
        public static void Reset()
        {
            objects.Clear();
            SceneManager.builders.Clear();
            SceneManager.pending = null;
            SceneManager.loadedScene = null;
            PlayerPrefs.Forget();
            Input.Reset();
            Time.timeScale = 1f;
            quitting = false;
            quiet = false;
            focus = null;
            lastLine = null;
            repeats = 0;
        }

        internal static void FocusNext()
        {
            List<UIElement> buttons = new List<UIElement>();
            foreach (GameObject gameObject in objects)
            {
                Button button = gameObject.GetComponent<Button>();
                if (button != null && button.clickable)
                {
                    buttons.Add(button);
                }
            }
            focus = buttons.Count == 0 ? null : buttons[(buttons.IndexOf(focus) + 1) % buttons.Count];
            Print(focus == null ? "[focus] no button shown" : "[focus] " + focus.gameObject.name);
        }

        internal static void Shown(string name, bool shown)
        {
            if (!quiet)
            {
                Print((shown ? "[show] " : "[hide] ") + name);
            }
        }

        /// <summary>Identical lines in a row are counted, not repeated.</summary>
        internal static void Print(string line)
        {
            if (line == lastLine)
            {
                repeats++;
                return;
            }
            Flush();
            Output.WriteLine(line);
            lastLine = line;
        }

        static void Flush()
        {
            if (repeats > 0)
            {
                Output.WriteLine("  (" + repeats + " more times)");
            }
            repeats = 0;
            Output.Flush();
        }

        static void Load()
        {
            string path = SceneManager.pending;
            SceneManager.pending = null;
            foreach (GameObject gameObject in objects)
            {
                gameObject.destroyed = true;
            }
            objects.Clear();
            focus = null;
            Print("[scene] " + path);
            SceneManager.loadedScene = path;
            quiet = true;
            SceneManager.builders[path]();
        }

        /// <summary>After a scene's first Starts: the shown objects that are only visuals or UI.</summary>
        static void PrintShown()
        {
            List<string> names = new List<string>();
            foreach (GameObject gameObject in objects)
            {
                if (gameObject.activeInHierarchy && gameObject.components.TrueForAll(c => c is UIElement && c.enabled))
                {
                    names.Add(gameObject.name);
                }
            }
            Print("[shown] " + string.Join(", ", names));
        }

        static List<MonoBehaviour> Scripts()
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects.ToArray())
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is MonoBehaviour script && !gameObject.destroyed)
                    {
                        scripts.Add(script);
                    }
                }
            }
            return scripts;
        }

        static void Call(MonoBehaviour script, string name)
        {
            System.Type type = script.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes);
                methods[(type, name)] = method;
            }
            method?.Invoke(script, null);
        }
    }
}
