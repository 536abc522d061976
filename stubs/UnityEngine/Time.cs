// Stand-in for Unity's Time (UnityEngine): the game clock that EngineHost advances frame by frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_DeltaTime;
        internal static bool s_InFixedStep;

        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        public static float time { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }

        public static float timeSinceLevelLoad { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
