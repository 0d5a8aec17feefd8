// Stand-in for UnityEngine.Screen, Resolution and QualitySettings: a window size and display modes, and
// six quality levels (Very Low to Ultra) whose presets set the shadow, texture and vsync values.
namespace UnityEngine
{
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        static Resolution window = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        /// <summary>
        /// A fixed list here; Unity lists the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }, new Resolution { width = 2560, height = 1440, refreshRate = 60 }
        };
        /// <summary>
        /// Always the window here; in windowed mode, Unity gives the desktop's resolution.
        /// </summary>
        public static Resolution currentResolution => window;
        public static int width => window.width;
        public static int height => window.height;
        public static bool fullScreen = true;

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            // Takes effect at once here; Unity switches resolution when the current frame ends.
            window = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : window.refreshRate };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level = 3;
        public static int masterTextureLimit, shadowCascades = 2, vSyncCount = 1;
        public static float shadowDistance = 70f;
        public static ShadowQuality shadows = ShadowQuality.All;
        public static ShadowResolution shadowResolution = ShadowResolution.Medium;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Mathf.Clamp(index, 0, 5);
            shadows = level == 0 ? ShadowQuality.Disable : level < 3 ? ShadowQuality.HardOnly : ShadowQuality.All;
            shadowResolution = level < 3 ? ShadowResolution.Low : level == 3 ? ShadowResolution.Medium : level == 4 ? ShadowResolution.High : ShadowResolution.VeryHigh;
            shadowCascades = level < 3 ? 1 : level == 3 ? 2 : 4;
            shadowDistance = new[] { 15f, 20f, 40f, 70f, 150f, 150f }[level];
            masterTextureLimit = level == 0 ? 1 : 0;
            vSyncCount = level < 2 ? 0 : 1;
        }
    }
}
