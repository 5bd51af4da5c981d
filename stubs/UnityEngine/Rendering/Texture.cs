// Stand-in for UnityEngine.Texture, Texture2D and Sprite: sizes and pixels kept in memory, a blank picture's size
// carried through JPEG bytes; nothing is drawn. Part of the plain stand-in of the Unity engine, written from the game's callers.
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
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
        // Row by row from the bottom row, as Unity counts y; made on first use (a blank image is transparent black).
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        Color[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height)
                    m_Pixels = new Color[m_Width * m_Height];
                return m_Pixels;
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                Pixels[y * m_Width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
        }

        /// <summary>Uploads to the graphics card in Unity; here the pixels are already where they are read.</summary>
        public void Apply()
        {
        }

        /// <summary>Copies the drawn screen into the texture in Unity; nothing is drawn here, so the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>A JPEG file of a blank picture: no pixel data, only the frame header that gives its size.</summary>
        public byte[] EncodeToJPG()
        {
            return new byte[]
            {
                0xFF, 0xD8,
                0xFF, 0xC0, 0, 17, 8, (byte)(m_Height >> 8), (byte)m_Height, (byte)(m_Width >> 8), (byte)m_Width, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0,
                0xFF, 0xD9
            };
        }

        /// <summary>Takes a JPEG's size from its frame header (the pixels stay blank); false when the bytes are no JPEG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return false;
            for (int at = 2; at + 9 < data.Length && data[at] == 0xFF; at += 2 + (data[at + 2] << 8 | data[at + 3]))
            {
                int marker = data[at + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    m_Height = data[at + 5] << 8 | data[at + 6];
                    m_Width = data[at + 7] << 8 | data[at + 8];
                    m_Pixels = null;
                    return true;
                }
            }
            return false;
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
