// Stand-in for UnityEngine.Time (Unity engine; Unity can't run here): game time advances by a fixed step
// each frame (Engine.FrameStep), scaled by timeScale; frames run as fast as the machine allows.
namespace UnityEngine
{
    public static class Time
    {
        private static float levelLoadTime;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }

        internal static void LevelLoaded() => levelLoadTime = time;
    }
}
