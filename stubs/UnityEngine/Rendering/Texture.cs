// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine, not available here): there is no GPU,
// so every texture keeps its image in memory as RGBA32 bytes (row 0 is the bottom row, as in Unity's texture
// coordinates). A Texture2D holds its pixels from construction; a RenderTexture gets them when first drawn into or
// read. New pixels are opaque black.
using System;

namespace UnityEngine
{
    public enum FilterMode
    {
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum RenderTextureFormat
    {
        Default = 7
    }

    public class Texture : Object
    {
        private int _width;
        private int _height;
        private byte[] _pixels;

        internal Texture(int width, int height)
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

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        public int anisoLevel { get; set; } = 1;

        // RGBA32, width * height * 4 bytes, row 0 at the bottom. Created blank on first use.
        internal byte[] pixels
        {
            get
            {
                if (_pixels == null) _pixels = Blank(_width, _height);
                return _pixels;
            }
            set { _pixels = value; }
        }

        internal bool hasPixels
        {
            get { return _pixels != null; }
        }

        internal void SetImage(int width, int height, byte[] rgba)
        {
            _width = width;
            _height = height;
            _pixels = rgba;
        }

        internal void DropPixels()
        {
            _pixels = null;
        }

        internal static byte[] Blank(int width, int height)
        {
            var data = new byte[Math.Max(0, width) * Math.Max(0, height) * 4];
            for (int i = 3; i < data.Length; i += 4)
            {
                data[i] = 255;
            }
            return data;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height)
        {
            pixels = Blank(width, height);
        }

        // Nothing to upload: the pixels in memory are the texture.
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        /// <summary>Copies the area source of RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            if (IsNull(active)) return;

            byte[] from = active.pixels;
            byte[] to = pixels;
            int sourceX = (int)source.x;
            int sourceY = (int)source.y;
            int copyWidth = (int)source.width;
            int copyHeight = (int)source.height;
            for (int row = 0; row < copyHeight; row++)
            {
                int fromY = sourceY + row;
                int toY = destY + row;
                if (fromY < 0 || fromY >= active.height || toY < 0 || toY >= height) continue;
                for (int column = 0; column < copyWidth; column++)
                {
                    int fromX = sourceX + column;
                    int toX = destX + column;
                    if (fromX < 0 || fromX >= active.width || toX < 0 || toX >= width) continue;
                    Buffer.BlockCopy(from, (fromY * active.width + fromX) * 4, to, (toY * width + toX) * 4, 4);
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture _active;

        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height)
        {
        }

        public static RenderTexture active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>Frees the image; it is blank again when next used.</summary>
        public void Release()
        {
            DropPixels();
        }

        static RenderTexture()
        {
            StandIn.Engine.OnReset(() => _active = null);
        }
    }
}
