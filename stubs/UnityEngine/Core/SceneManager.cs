// Stands in for UnityEngine.SceneManagement.SceneManager: no scene files exist, so each scene is built by a
// builder the start registers with AddBuilder (index 0 = the first registered, the boot scene). LoadScene takes
// effect at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        private static int pending = -1;

        public static void AddBuilder(string sceneName, Action build)
        {
            int index = builders.FindIndex(b => b.name == sceneName);
            if (index >= 0)
            {
                builders[index] = (sceneName, build);
            }
            else
            {
                builders.Add((sceneName, build));
            }
        }

        public static void LoadScene(string sceneName)
        {
            // Only an exact registered name matches here, unlike Unity, which also accepts a
            // scene's path.
            int index = builders.FindIndex(b => b.name == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pending = index;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= builders.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pending = sceneBuildIndex;
        }

        internal static void LoadPending()
        {
            if (pending < 0)
            {
                return;
            }
            (string name, Action build) = builders[pending];
            pending = -1;
            Engine.DestroySceneObjects();
            Engine.Output.WriteLine("[scene] " + name);
            Engine.buildingScene = true;
            try
            {
                build();
            }
            finally
            {
                Engine.buildingScene = false;
            }
            Engine.WakeBuiltScene();
        }

        internal static void Reset()
        {
            pending = -1;
        }
    }
}
