// Stand-in for UnityEngine.Texture, Texture2D and Sprite: sizes and pixels kept in memory, real PNG/JPEG bytes out,
// sizes (and PNG pixels) read back in; nothing is drawn. Part of the plain stand-in of the Unity engine, written from the game's callers.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;

        // A blank 100 x 100 image (Resources.Load makes these for art).
        public Texture()
        {
            m_Width = 100;
            m_Height = 100;
        }

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public class Texture2D : Texture
    {
        TextureFormat m_Format = TextureFormat.RGBA32;
        // Row by row from the bottom row, as Unity counts y; made on first use (a blank image is transparent black).
        Color32[] m_Pixels;

        public Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        Color32[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height)
                    m_Pixels = new Color32[m_Width * m_Height];
                return m_Pixels;
            }
        }

        int Index(int x, int y)
        {
            return Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                Pixels[y * m_Width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return Pixels[Index(x, y)];
        }

        public void SetPixels(Color[] colors)
        {
            Color32[] pixels = Pixels;
            if (colors.Length != pixels.Length)
                throw new System.ArgumentException("Texture2D.SetPixels: " + colors.Length + " colours for " + pixels.Length + " pixels");
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colors[i];
        }

        public Color[] GetPixels()
        {
            Color32[] pixels = Pixels;
            Color[] colors = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
                colors[i] = pixels[i];
            return colors;
        }

        /// <summary>Uploads to the graphics card in Unity; here the pixels are already where they are read.</summary>
        public void Apply()
        {
        }

        /// <summary>Copies the drawn screen into the texture in Unity; nothing is drawn here, so the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public byte[] EncodeToPNG()
        {
            return ImageCodec.EncodePng(m_Width, m_Height, Pixels);
        }

        public byte[] EncodeToJPG()
        {
            return ImageCodec.EncodeJpeg(m_Width, m_Height, Pixels);
        }

        public byte[] EncodeToJPG(int quality)
        {
            return EncodeToJPG();
        }

        /// <summary>Takes a PNG's or JPEG's size (and a PNG's pixels); false when the bytes are neither.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageCodec.Decode(data, out int w, out int h, out Color32[] pixels))
                return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            return true;
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            if (m_Pixels != null)
                copy.m_Pixels = (Color32[])m_Pixels.Clone();
            return copy;
        }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit;

        // A blank 100 x 100 sprite of 1 x 1 world units (Resources.Load makes these for art).
        public Sprite() : this(null, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f)
        {
        }

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            m_Texture = texture;
            m_Rect = rect;
            m_Pivot = pivot;
            m_PixelsPerUnit = pixelsPerUnit;
        }

        /// <summary>A sprite over a part of a texture; pivot is relative to the rect (0.5, 0.5 = centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite(texture, rect, pivot, pixelsPerUnit);
            if (texture != null)
                sprite.name = texture.name;
            return sprite;
        }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height);
                    m_Texture.name = name;
                }
                return m_Texture;
            }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        /// <summary>The pivot in pixels from the rect's lower left corner, as Unity gives it.</summary>
        public Vector2 pivot
        {
            get { return new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height); }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }

        /// <summary>The sprite's box in its own units, around its pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
