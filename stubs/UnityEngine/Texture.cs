// Stand-in for the Unity engine: blank textures of a size. Texture2D keeps the pixels set on it; nothing is drawn.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        [SerializeField] private int _width;
        [SerializeField] private int _height;
        [SerializeField] private FilterMode _filterMode = FilterMode.Bilinear;
        [SerializeField] private TextureWrapMode _wrapMode = TextureWrapMode.Repeat;

        protected Texture() { }

        protected Texture(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int width
        {
            get { return _width; }
        }

        public int height
        {
            get { return _height; }
        }

        public FilterMode filterMode
        {
            get { return _filterMode; }
            set { _filterMode = value; }
        }

        public TextureWrapMode wrapMode
        {
            get { return _wrapMode; }
            set { _wrapMode = value; }
        }
    }

    public sealed class Texture2D : Texture
    {
        [SerializeField] private TextureFormat _format;
        [SerializeField] private Color[] _pixels;

        private Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored. Unity adds mip levels when it is true, but this stub keeps only one
        /// level of pixels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
            _format = textureFormat;
        }

        public TextureFormat format
        {
            get { return _format; }
        }

        /// <summary>Every pixel starts out clear (0, 0, 0, 0).</summary>
        private Color[] Pixels
        {
            get
            {
                if (_pixels == null) _pixels = new Color[Math.Max(0, width * height)];
                return _pixels;
            }
        }

        private int IndexOf(int x, int y)
        {
            // Unity wraps or clamps coordinates outside the texture by the wrap mode.
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            else
            {
                x = Math.Max(0, Math.Min(width - 1, x));
                y = Math.Max(0, Math.Min(height - 1, y));
            }
            return y * width + x;
        }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            return Pixels[IndexOf(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != Pixels.Length) throw new ArgumentException("Array size must match the texture's width times height.");
            Array.Copy(colors, Pixels, colors.Length);
        }

        /// <summary>Uploads to the graphics card in Unity; here there is nothing to upload.</summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }
}
