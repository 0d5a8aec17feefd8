// Stand-in for UnityEngine.Graphics, Gizmos, UnityEngine.Sprites.DataUtility and the UnityEngine.Rendering
// types: nothing is drawn; values set on them are held.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            // Only the material's main texture is set; dest is left as it is, while Unity's Blit
            // draws source through mat into dest.
            if (mat != null && source != null) mat.mainTexture = source;
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            Texture2D t = sprite != null ? sprite.texture : null;
            if (t == null || t.width == 0 || t.height == 0) return new Vector4(0, 0, 1, 1);
            Rect r = sprite.rect;
            return new Vector4(r.xMin / t.width, r.yMin / t.height, r.xMax / t.width, r.yMax / t.height);
        }
    }
}

namespace UnityEngine.Rendering
{
    public class CommandBuffer { }
}
