// Stands in for UnityEngine's asset helpers: JsonUtility (on System.Text.Json, public fields included),
// Resources.Load from the "Resources" folder beside the program (the game ships it in its build output), ScriptableObject and TextAsset.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public static class Resources
    {
        // Textures load from image files; a Shader needs a file of that name; a Material's file holds the name
        // of its shader; anything else loads as a TextAsset.
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder) ? Array.Find(Directory.GetFiles(folder), f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            if (file == null)
            {
                return null;
            }
            Object asset;
            if (typeof(T) == typeof(Texture2D))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file));
                asset = texture;
            }
            else if (typeof(T) == typeof(Shader))
            {
                asset = Shader.Find(Path.GetFileName(path));
            }
            else if (typeof(T) == typeof(Material))
            {
                asset = new Material(Shader.Find(File.ReadAllText(file).Trim()));
            }
            else
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            asset.name = Path.GetFileName(path);
            return asset as T;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public byte[] bytes => data;
    }
}
