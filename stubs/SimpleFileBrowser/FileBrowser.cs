// Stands in for SimpleFileBrowser, the in-game file picker: the load dialog asks for a path on the terminal.
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SimpleFileBrowser
{
    public class FileBrowser
    {
        public enum PickMode
        {
            Files,
        }

        public class Filter
        {
            public readonly string name;
            public readonly string[] extensions;

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = extensions;
            }
        }

        private static Filter[] filters = new Filter[0];
        private static bool showAllFilesFilter = true;

        public static bool Success { get; private set; }

        public static string[] Result { get; private set; }

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            FileBrowser.showAllFilesFilter = showAllFilesFilter;
            FileBrowser.filters = filters;
        }

        // Asks until an existing file is given; an empty line (or the end of the input) cancels. A relative path is
        // taken from initialPath, where the dialog would open.
        public static IEnumerator WaitForLoadDialog(PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            Success = false;
            Result = null;
            var shown = filters.Select(f => f.name + " (" + string.Join(", ", f.extensions) + ")");
            if (showAllFilesFilter)
            {
                shown = shown.Append("All Files (.*)");
            }
            Engine.Output.WriteLine("[" + title + "] " + string.Join(" | ", shown));
            while (true)
            {
                Engine.Output.Write(loadButtonText + " a file path (empty to cancel): ");
                Engine.Output.Flush();
                var line = System.Console.In.ReadLine()?.Trim();
                if (string.IsNullOrEmpty(line))
                {
                    yield break;
                }
                var path = Path.GetFullPath(Path.Combine(initialPath ?? Directory.GetCurrentDirectory(), line));
                // Any existing file is taken. The filters are only printed, and
                // allowMultiSelection and initialFilename go unused. SimpleFileBrowser's dialog
                // lists only files matching the chosen filter, and it can return several paths.
                if (File.Exists(path))
                {
                    Success = true;
                    Result = new[] { path };
                    yield break;
                }
                Engine.Output.WriteLine("No such file: " + path);
                yield return null;
            }
        }
    }

    public static class FileBrowserHelpers
    {
        public static byte[] ReadBytesFromFile(string sourcePath) => File.ReadAllBytes(sourcePath);
    }
}
