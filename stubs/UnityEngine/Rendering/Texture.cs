// Stand-in for UnityEngine's textures (Texture, Texture2D, RenderTexture), Sprite and Mesh: sizes, pixel
// data and bounds held as set.
namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14, RGBAFloat = 20 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width => m_Width;
        public int height => m_Height;
    }

    public class Texture2D : Texture
    {
        byte[] data = new byte[0];
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        Texture2D() { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width; m_Height = height; format = textureFormat;
            data = new byte[width * height * 4];
        }

        /// <summary>
        /// Data of any length is accepted here, while Unity raises an error when the data is too
        /// short for the texture's size and format.
        /// </summary>
        public void LoadRawTextureData(byte[] data) => this.data = (byte[])data.Clone();
        public void Apply() { }
    }

    public class RenderTexture : Texture { }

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
        public Bounds bounds;
    }
}
