// Stand-in for the Unity engine: textures with real pixels (StbImageSharp), materials, text assets and Resources.
using System;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    // Pixels are kept as RGBA bytes, row 0 at the bottom as in Unity.
    public class Texture2D : Texture
    {
        byte[] rgba;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipmap argument is ignored and only one pixel level is kept, whereas Unity builds a
        /// mip chain when it is true; the miplevel arguments of GetPixels and SetPixels are
        /// likewise ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        void Allocate(int w, int h)
        {
            width = w;
            height = h;
            rgba = new byte[w * h * 4];
            Array.Fill(rgba, (byte)205);
        }

        // Decodes PNG or JPEG and takes its size; bad data gives false and an 8x8 texture, as Unity.
        public bool LoadImage(byte[] data)
        {
            ImageResult image = null;
            try
            {
                if (data != null && data.Length > 0)
                    image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
            }
            if (image == null)
            {
                Allocate(8, 8);
                return false;
            }
            width = image.Width;
            height = image.Height;
            rgba = new byte[width * height * 4];
            int row = width * 4;
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(image.Data, y * row, rgba, (height - 1 - y) * row, row);
            format = data[0] == 0xFF && data[1] == 0xD8 ? TextureFormat.RGB24 : TextureFormat.ARGB32;
            return true;
        }

        Color Pixel(int i)
        {
            int o = i * 4;
            return new Color(rgba[o] / 255f, rgba[o + 1] / 255f, rgba[o + 2] / 255f, rgba[o + 3] / 255f);
        }

        public Color[] GetPixels(int miplevel = 0)
        {
            var colors = new Color[width * height];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = Pixel(i);
            return colors;
        }

        public void SetPixels(Color[] colors, int miplevel = 0)
        {
            if (colors == null || colors.Length < width * height)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < width * height; i++)
            {
                Color c = colors[i];
                rgba[i * 4] = ToByte(c.r);
                rgba[i * 4 + 1] = ToByte(c.g);
                rgba[i * 4 + 2] = ToByte(c.b);
                rgba[i * 4 + 3] = format == TextureFormat.RGB24 ? (byte)255 : ToByte(c.a);
            }
        }

        static byte ToByte(float v)
        {
            return (byte)Math.Round(Mathf.Clamp01(v) * 255f);
        }

        // Coordinates outside the texture are clamped.
        public Color GetPixel(int x, int y)
        {
            return Pixel(Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1));
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Lerp(bottom, top, fy);
        }

        static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        /// <summary>
        /// Empty in this stub, since reads come straight from the byte array; in Unity, Apply
        /// uploads pixel changes to the GPU, and without it rendering keeps the old pixels.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(string name, byte[] data)
        {
            this.name = name;
            this.data = data;
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
        }
    }

    // Reads <build output>/Resources/<path>.bytes or .txt as a TextAsset.
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only TextAsset can be loaded in this stub, and any other requested type gives null,
            // whereas Unity also loads textures, materials and other assets from Resources.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                return null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string extension in new[] { ".bytes", ".txt" })
            {
                if (File.Exists(file + extension))
                    return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file + extension));
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Returns an operation that is already done and unloads nothing, whereas in Unity it
            // runs asynchronously and frees assets that are no longer referenced.
            return new AsyncOperation { isDone = true };
        }
    }
}
