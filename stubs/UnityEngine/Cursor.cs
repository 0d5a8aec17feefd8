// Stand-in for UnityEngine.Cursor, CursorLockMode and CursorMode: the cursor state and image are held.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        internal static Texture2D texture;
        internal static Vector2 hotspot;
        public static void SetCursor(Texture2D image, Vector2 hotspot, CursorMode mode) { texture = image; Cursor.hotspot = hotspot; }
    }
}
