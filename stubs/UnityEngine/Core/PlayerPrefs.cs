// Stands in for UnityEngine.PlayerPrefs: typed values kept in memory and saved as JSON to
// Application.persistentDataPath/playerprefs.json whenever they change (there is no quit to save them on). A null
// key reads as the empty key, as in Unity.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values are read from the JSON file once, at first use, and kept until Reset. Each getter
    /// returns its default when the key is missing or holds another JSON kind; GetInt also returns
    /// it when the number is not a whole 32-bit int.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key ?? "", out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key ?? "", out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key ?? "", out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key ?? ""] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key ?? ""] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key ?? ""] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static bool HasKey(string key) => Values.ContainsKey(key ?? "");

        public static void DeleteKey(string key)
        {
            Values.Remove(key ?? "");
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        // Drops the values in memory; the next use reads the file again (Engine.Reset).
        internal static void Reset()
        {
            values = null;
        }
    }
}
