// Stand-in for UnityEngine.Time: game time advanced by the engine loop (EngineHost) in fixed frame steps.
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        internal static bool inFixedStep;
        internal static float frameDelta, levelLoadTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta * scale;
        public static float time => inFixedStep ? fixedTime : gameTime;
        internal static float gameTime;
        public static float unscaledTime { get; internal set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }

        internal static void Reset()
        {
            scale = 1f; inFixedStep = false; frameDelta = levelLoadTime = 0;
            gameTime = unscaledTime = fixedTime = 0; frameCount = 0; fixedDeltaTime = 0.02f;
        }
    }
}
