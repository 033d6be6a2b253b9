// Stands in for UnityEngine's rendering objects: Shader (by name), Material (holds what is set on it),
// Renderer, SpriteRenderer, Camera, Canvas and Grid. Nothing is drawn: they keep the state the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        /// <summary>
        /// Any name, known or not, gets a Shader here, and later calls with the same name return
        /// that same instance, whereas Unity's Shader.Find returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name;
        }

        public Material(Material source) : this(source.shader)
        {
            properties = new Dictionary<string, object>(source.properties);
        }

        internal Shader shader { get; }

        public void SetColor(string name, Color value) => properties[name] = value;

        public void SetFloat(string name, float value) => properties[name] = value;

        public void SetInteger(string name, int value) => properties[name] = value;

        public void SetVector(string name, Vector4 value) => properties[name] = value;

        public void SetFloatArray(string name, float[] values) => properties[name] = (float[])values.Clone();

        public void SetTexture(string name, Texture value) => properties[name] = value;

        public Texture GetTexture(string name) => properties.TryGetValue(name, out object value) ? value as Texture : null;
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0, 0);
        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        private Material materialValue;
        private bool materialInstanced;

        // As in Unity, the first read gives this renderer its own copy of the material set, so values set on it
        // change this renderer only.
        public Material material
        {
            get
            {
                if (!materialInstanced && materialValue != null)
                {
                    materialValue = new Material(materialValue);
                    materialInstanced = true;
                }
                return materialValue;
            }
            set
            {
                materialValue = value;
                materialInstanced = false;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public bool flipX { get; set; }
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera on an active object named "Main Camera" or "MainCamera" wins
        /// here, else the first enabled camera of all; Unity picks the camera by its "MainCamera"
        /// tag, not its name, and returns null when none is tagged.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.Objects)
                {
                    if (!go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Camera camera in go.GetComponents<Camera>())
                    {
                        if (camera.enabled)
                        {
                            if (go.name == "Main Camera" || go.name == "MainCamera")
                            {
                                return camera;
                            }
                            first ??= camera;
                        }
                    }
                }
                return first;
            }
        }

        public float orthographicSize { get; set; } = 5f;

        // Viewport rect, in fractions of the screen.
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public RenderTexture targetTexture { get; set; }

        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0);

        public float depth { get; set; }

        public int scaledPixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);

        public int scaledPixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);

        // Orthographic projection: the view is 2 * orthographicSize units high, centred on the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float pixelX = position.x - (targetTexture != null ? 0 : rect.x * Screen.width);
            float pixelY = position.y - (targetTexture != null ? 0 : rect.y * Screen.height);
            float aspect = (float)scaledPixelWidth / scaledPixelHeight;
            Vector3 camera = transform.position;
            return new Vector3(
                camera.x + (pixelX / scaledPixelWidth * 2f - 1f) * orthographicSize * aspect,
                camera.y + (pixelY / scaledPixelHeight * 2f - 1f) * orthographicSize,
                camera.z + position.z);
        }

        // Nothing is drawn by the stand-in: rendering clears the target to the background colour.
        public void Render()
        {
            if (targetTexture != null)
            {
                System.Array.Fill(targetTexture.pixels, (Color32)backgroundColor);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        // Layout is worked out when read, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class GridLayout : Behaviour
    {
        public Vector3 cellSize { get; set; } = Vector3.one;
    }

    public sealed class Grid : GridLayout
    {
    }
}
