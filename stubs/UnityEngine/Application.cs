// Stand-in for UnityEngine.Application: paths under the start's data folder, version, quit request.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// These paths sit under EngineHost.DataFolder, not under Unity's per-platform user and
        /// build folders.
        /// </summary>
        public static string persistentDataPath => Path.Combine(EngineHost.DataFolder, "Persistent");
        public static string streamingAssetsPath => Path.Combine(EngineHost.DataFolder, "StreamingAssets");
        public static string version { get; internal set; } = "1.0";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => EngineHost.QuitRequested = true;
    }
}
