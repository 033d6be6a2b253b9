// Stands in for UnityEngine's textures: Texture, Texture2D (real RGBA pixels), RenderTexture, Sprite,
// Graphics (pixel copies), ImageConversion.LoadImage (on StbImageSharp), TextureFormat and FilterMode.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5,
        R8 = 63,
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear,
    }

    public class Texture : Object
    {
        // One Color32 per pixel, row 0 at the bottom, as Unity lays textures out.
        internal Color32[] pixels;
        private int widthValue;
        private int heightValue;

        public int width => widthValue;

        public int height => heightValue;

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        internal void Allocate(int width, int height)
        {
            widthValue = width;
            heightValue = height;
            pixels = new Color32[width * height];
        }
    }

    public class Texture2D : Texture
    {
        private static Texture2D red;
        private TextureFormat formatValue;

        /// <summary>
        /// mipChain is ignored and only one pixel level is kept, unlike Unity, which allocates a
        /// mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            formatValue = textureFormat;
            Allocate(width, height);
        }

        internal Texture2D(int width, int height)
            : this(width, height, TextureFormat.ARGB32, true)
        {
        }

        public TextureFormat format => formatValue;

        public static Texture2D redTexture
        {
            get
            {
                if (red == null)
                {
                    red = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                    Array.Fill(red.pixels, new Color32(255, 0, 0, 255));
                }
                return red;
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = Stored(color);
            }
        }

        public Color GetPixel(int x, int y)
        {
            // Out of range coordinates clamp, as with the default wrap mode.
            x = Math.Clamp(x, 0, Math.Max(0, width - 1));
            y = Math.Clamp(y, 0, Math.Max(0, height - 1));
            return pixels.Length == 0 ? Color.clear : (Color)pixels[y * width + x];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < pixels.Length && i < colors.Length; i++)
            {
                pixels[i] = Stored(colors[i]);
            }
        }

        // Pixels are kept on the CPU only, so there is nothing to upload.
        public void Apply()
        {
        }

        // An R8 texture keeps only the red channel; reading it gives (r, 0, 0, 1).
        private Color32 Stored(Color32 color)
        {
            return formatValue == TextureFormat.R8 ? new Color32(color.r, 0, 0, 255) : color;
        }

        internal void LoadPixels(ImageResult image)
        {
            // Every decoded image becomes ARGB32 here, unlike Unity, which loads JPG data as
            // RGB24.
            formatValue = TextureFormat.ARGB32;
            Allocate(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
            {
                // Image files store the top row first; textures the bottom row.
                int source = (image.Height - 1 - y) * image.Width * 4;
                for (int x = 0; x < image.Width; x++)
                {
                    int i = source + x * 4;
                    pixels[y * image.Width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            try
            {
                tex.LoadPixels(ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public class RenderTexture : Texture
    {
        private readonly RenderTextureFormat formatValue;

        private RenderTexture(int width, int height, RenderTextureFormat format)
        {
            formatValue = format;
            Allocate(width, height);
        }

        public RenderTextureFormat format => formatValue;

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            // Each call allocates a new texture and depthBuffer is ignored, unlike Unity, which
            // hands back released temporaries from a pool.
            return new RenderTexture(width, height, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            // Only the destroyed flag is set, and the texture is not kept for reuse as Unity's
            // pool would keep it.
            temp.destroyed = true;
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32,
        Default = 7,
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src.width != dst.width || src.height != dst.height)
            {
                Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes.");
                return;
            }
            Array.Copy(src.pixels, dst.pixels, src.pixels.Length);
        }

        // Copies source to dest, nearest pixel when sizes differ (the material's shader is not run).
        public static void Blit(Texture source, RenderTexture dest, Material mat = null)
        {
            // A null dest does nothing here, unlike Unity, which blits to the screen.
            if (dest is null)
            {
                return;
            }
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    int sx = source.width == 0 ? 0 : x * source.width / dest.width;
                    int sy = source.height == 0 ? 0 : y * source.height / dest.height;
                    dest.pixels[y * dest.width + x] = source.pixels.Length == 0 ? default : source.pixels[sy * source.width + sx];
                }
            }
        }
    }

    public class Sprite : Object
    {
        private Texture2D textureValue;
        private Rect rectValue;
        private Vector2 pivotValue;
        private float pixelsPerUnitValue;

        public Texture2D texture => textureValue;

        public Rect rect => rectValue;

        // In pixels from the rect's bottom-left corner.
        public Vector2 pivot => pivotValue;

        public float pixelsPerUnit => pixelsPerUnitValue;

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rectValue.width / pixelsPerUnitValue, rectValue.height / pixelsPerUnitValue, 0);
                Vector3 center = new Vector3((rectValue.width / 2 - pivotValue.x) / pixelsPerUnitValue, (rectValue.height / 2 - pivotValue.y) / pixelsPerUnitValue, 0);
                return new Bounds(center, size);
            }
        }

        // The full-rect mesh: four corners in units around the pivot, two triangles.
        public Vector2[] vertices
        {
            get
            {
                float left = -pivotValue.x / pixelsPerUnitValue;
                float bottom = -pivotValue.y / pixelsPerUnitValue;
                float right = (rectValue.width - pivotValue.x) / pixelsPerUnitValue;
                float top = (rectValue.height - pivotValue.y) / pixelsPerUnitValue;
                return new[] { new Vector2(left, top), new Vector2(right, top), new Vector2(right, bottom), new Vector2(left, bottom) };
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                pivotValue = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnitValue = pixelsPerUnit,
            };
        }
    }
}
