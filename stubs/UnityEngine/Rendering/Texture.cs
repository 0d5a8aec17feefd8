// Stand-in for UnityEngine's textures (Texture, Texture2D, RenderTexture), Sprite and Mesh: sizes, pixel
// data and bounds held as set.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14, RGBAFloat = 20 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
        public int anisoLevel = 1;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
    }

    public class Texture2D : Texture
    {
        byte[] data = new byte[0];
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public bool linear { get; private set; }

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width; m_Height = height; format = textureFormat; this.linear = linear;
            data = new byte[width * height * 4];
        }

        public void LoadRawTextureData(byte[] data) => this.data = (byte[])data.Clone();
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public int depth;
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Bounds bounds;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int vertexCount => m_Vertices.Length;

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }
}
