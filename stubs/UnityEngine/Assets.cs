// Stand-in for the Unity engine's assets: Texture, Texture2D, Sprite, AudioClip, Material,
// Shader, Mesh, TextAsset and ScriptableObject. They hold their values; no image is decoded or
// drawn and no sound is played (missing art is a blank asset).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private byte[] m_EncodedBytes;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>
        /// The format and mip chain are ignored here and only the size is kept, unlike Unity, which
        /// builds the texture with them.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        private Texture2D() : this(1, 1)
        {
        }

        private Color[] Pixels
        {
            get
            {
                int size = Math.Max(0, m_Width * m_Height);
                if (m_Pixels == null || m_Pixels.Length != size)
                {
                    m_Pixels = new Color[size];
                }
                return m_Pixels;
            }
        }

        // Keeps the encoded bytes; reads the size of a PNG or JPEG from its header.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            int w, h;
            // Pixels are not decoded: after a load, GetPixels gives all-zero colours at the size
            // read from the header, where Unity fills the texture with the decoded image.
            if (!ReadImageSize(data, out w, out h))
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            m_Pixels = null;
            m_EncodedBytes = (byte[])data.Clone();
            return true;
        }

        private static bool ReadImageSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF)
                    {
                        return false;
                    }
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] source = Pixels;
            Color[] result = new Color[Math.Max(0, blockWidth * blockHeight)];
            for (int row = 0; row < blockHeight; row++)
            {
                for (int column = 0; column < blockWidth; column++)
                {
                    int sx = x + column;
                    int sy = y + row;
                    if (sx >= 0 && sy >= 0 && sx < m_Width && sy < m_Height)
                    {
                        result[row * blockWidth + column] = source[sy * m_Width + sx];
                    }
                }
            }
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            Color[] target = Pixels;
            Array.Copy(colors, target, Math.Min(colors.Length, target.Length));
            m_EncodedBytes = null;
        }

        /// <summary>
        /// This is empty here, unlike Unity, which uploads the pixel changes to the graphics card.
        /// </summary>
        public void Apply()
        {
        }

        // Nothing is drawn here, so the screen reads as blank pixels.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Unity copies the screen rectangle into the texture; here the pixels are left as they
            // were and only the kept file bytes are dropped, so EncodeToPNG then gives an empty
            // array.
            m_EncodedBytes = null;
        }

        public byte[] EncodeToPNG()
        {
            // Nothing is encoded: this returns a copy of the bytes last given to LoadImage, which
            // may be a JPEG file. After SetPixels or ReadPixels it returns an empty array, unlike
            // Unity, which encodes the current pixels.
            return m_EncodedBytes == null ? new byte[0] : (byte[])m_EncodedBytes.Clone();
        }

        public byte[] EncodeToJPG()
        {
            // This gives the same bytes as EncodeToPNG, with no JPEG encoding, unlike Unity.
            return EncodeToPNG();
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;

        private Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// pixelsPerUnit is dropped here, unlike Unity, which uses it for the sprite's size in
        /// world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            return sprite;
        }

        // A blank sprite (no art here) has a blank 1x1 texture.
        public Texture2D texture
        {
            get
            {
                if ((object)m_Texture == null)
                {
                    m_Texture = new Texture2D(1, 1);
                    m_Texture.name = name;
                    m_Rect = new Rect(0f, 0f, 1f, 1f);
                }
                return m_Texture;
            }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public Rect textureRect
        {
            get { return m_Rect; }
        }
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        private Shader()
        {
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                int id;
                if (!s_Ids.TryGetValue(name, out id))
                {
                    id = s_Ids.Count + 1;
                    s_Ids[name] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();

        private Material()
        {
        }

        public Material(Material source)
        {
            if ((object)source != null)
            {
                name = source.name;
                m_Floats = new Dictionary<int, float>(source.m_Floats);
                m_Colors = new Dictionary<int, Color>(source.m_Colors);
            }
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_Floats[nameID] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(Shader.PropertyToID(name), out value) ? value : 0f;
        }

        public void SetColor(int nameID, Color value)
        {
            m_Colors[nameID] = value;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector2[] uv { get; set; }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)EngineSerialization.NewInstance(type);
            Placeholders.FillAsset(instance);
            return instance;
        }
    }
}
