// Stands in for FalcoEngine's Time, Debug, Application, SceneManager and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;

namespace FalcoEngine
{
    public static class Time
    {
        /// <summary>Seconds per frame, not scaled by timeScale (GamePanels counts it while timeScale is 0).</summary>
        public static float deltaTime => Host.FrameSeconds;

        /// <summary>Scales the physics step; 0 also stops FixedUpdate.</summary>
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(string message)
        {
            Host.Print("[log] " + message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            PlayerPrefs.Save();
            Host.quitting = true;
            Host.Print("[app] quit");
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pending;

        /// <summary>The path of the scene on screen.</summary>
        public static string loadedScene { get; internal set; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string path)
        {
            if (!builders.ContainsKey(path))
            {
                Host.Print("[scene] no scene " + path);
                return;
            }
            pending = path;
        }
    }

    /// <summary>Kept in FALCO_DATA_DIR (or ./falco_data)/playerprefs.txt, written by Save and on quit.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string Folder => Environment.GetEnvironmentVariable("FALCO_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), "falco_data");

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    string file = Path.Combine(Folder, "playerprefs.txt");
                    if (File.Exists(file))
                    {
                        foreach (string line in File.ReadAllLines(file))
                        {
                            string[] pair = line.Split('=');
                            values[pair[0]] = int.Parse(pair[1]);
                        }
                    }
                }
                return values;
            }
        }

        /// <summary>0 for a key never set.</summary>
        public static int GetInt(string key) => Values.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Folder);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in Values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(Path.Combine(Folder, "playerprefs.txt"), lines);
        }

        internal static void Forget()
        {
            values = null;
        }
    }
}
