// Stand-in for UnityEngine.Cursor and CursorLockMode: the cursor state is held.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
