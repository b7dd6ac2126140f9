// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, CustomRenderTexture, Cubemap and Sprite
// (Unity engine; Unity can't run here): pixels kept in memory (bottom row first, as in Unity), raw data as
// RGBA bytes, EncodeToPNG writing a real PNG file. Render textures hold pixels that nothing draws into.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13,
        BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, RGFloat = 12, RFloat = 14 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;
        /// <summary>Pixels, row by row from the bottom.</summary>
        [SerializeField] internal Color[] m_Pixels = new Color[0];

        public virtual int width
        {
            get => m_Width;
            set => m_Width = value;
        }

        public virtual int height
        {
            get => m_Height;
            set => m_Height = value;
        }

        [field: SerializeField] public TextureWrapMode wrapMode { get; set; }

        internal void Allocate(int w, int h)
        {
            m_Width = Mathf.Max(0, w);
            m_Height = Mathf.Max(0, h);
            m_Pixels = new Color[m_Width * m_Height];
        }
    }

    public class Texture2D : Texture
    {
        [SerializeField] private TextureFormat m_Format = TextureFormat.RGBA32;
        [SerializeField] private int m_MipCount = 1;

        private Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear = false)
        {
            Allocate(width, height);
            m_Format = textureFormat;
            m_MipCount = mipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
        }

        public void SetPixel(int x, int y, Color color)
        {
            // A pixel outside the texture is dropped here whatever wrapMode holds; Unity clamps or
            // repeats the coordinate by the wrap mode.
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                m_Pixels[y * m_Width + x] = color;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));

        /// <summary>
        /// Apply does nothing here, as reads come straight from m_Pixels; Unity uploads the pixels
        /// to the GPU, and with makeNoLongerReadable frees the CPU copy, which this stub keeps
        /// readable.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        /// <summary>Copies a block of RenderTexture.active (or of the screen, which shows nothing) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    bool inside = rt != null && sx >= 0 && sy >= 0 && sx < rt.m_Width && sy < rt.m_Height;
                    SetPixel(destX + i, destY + j, inside ? rt.m_Pixels[sy * rt.m_Width + sx] : Color.clear);
                }
        }

        /// <summary>The pixels as RGBA bytes, bottom row first (the mip levels are not kept).</summary>
        public byte[] GetRawTextureData()
        {
            // Four RGBA bytes per pixel whatever m_Format holds; Unity returns the data in the
            // texture's own format, so an RGB24 or float texture has another length there.
            byte[] data = new byte[m_Pixels.Length * 4];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                Color32 c = m_Pixels[i];
                data[i * 4] = c.r;
                data[i * 4 + 1] = c.g;
                data[i * 4 + 2] = c.b;
                data[i * 4 + 3] = c.a;
            }
            return data;
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data == null || data.Length < m_Pixels.Length * 4)
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
                m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        /// <summary>An 8-bit RGBA PNG of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
                raw.WriteTo(z);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, m_Width);
            BigEndian(header, 4, m_Height);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] buf = new byte[data.Length + 12];
            BigEndian(buf, 0, data.Length);
            for (int i = 0; i < 4; i++)
                buf[4 + i] = (byte)type[i];
            data.CopyTo(buf, 8);
            BigEndian(buf, data.Length + 8, (int)WorldUtil.Crc32(buf, 4, data.Length + 4));
            s.Write(buf, 0, buf.Length);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        [field: SerializeField] public int depth { get; set; }
        [field: SerializeField] public RenderTextureFormat format { get; set; }

        protected RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            Allocate(width, height);
            this.depth = depth;
            this.format = format;
        }

        /// <summary>
        /// Setting width or height here reallocates at once and clears every pixel; Unity allows it
        /// only before the texture is created and logs an error after.
        /// </summary>
        public override int width
        {
            get => m_Width;
            set => Allocate(value, m_Height);
        }

        public override int height
        {
            get => m_Height;
            set => Allocate(m_Width, value);
        }
    }

    /// <summary>Its shader does not run: Update and Initialize leave the pixels as they are.</summary>
    public class CustomRenderTexture : RenderTexture
    {
        [field: SerializeField] public Material material { get; set; }

        protected CustomRenderTexture()
        {
        }

        public CustomRenderTexture(int width, int height, RenderTextureFormat format = RenderTextureFormat.Default) : base(width, height, 0, format)
        {
        }

        public void Update(int count = 1)
        {
        }
    }

    public sealed class Cubemap : Texture
    {
        private Cubemap()
        {
        }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private float m_PixelsPerUnit = 100f;

        private Sprite()
        {
        }

        /// <summary>pivot is in parts of the rectangle (0.5, 0.5 is the centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit };
        }

        public Texture2D texture => m_Texture;

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width, m_Rect.height, 0f) / m_PixelsPerUnit;
                Vector3 center = new Vector3(m_Rect.width * 0.5f - m_Pivot.x, m_Rect.height * 0.5f - m_Pivot.y, 0f) / m_PixelsPerUnit;
                return new Bounds(center, size);
            }
        }
    }
}
