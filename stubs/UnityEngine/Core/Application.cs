// Stands in for UnityEngine.Application, Screen and FullScreenMode. Data folders come from the GAME_DATA_DIR
// environment variable, else a "GameData" folder under the current directory.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string DataRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
                }
                Directory.CreateDirectory(root);
                return root;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(DataRoot, "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => DataRoot;

        // The product's version ("major.minor"); the start sets none, so it stays "1.0".
        public static string version { get; set; } = "1.0";

        public static int targetFrameRate { get; set; } = -1;
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed,
    }

    public static class Screen
    {
        internal static int width = 1280;
        internal static int height = 720;

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
    }
}
