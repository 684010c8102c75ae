// Stand-in for the Unity engine (UnityEngine.dll): Time, advanced by each Engine.Frame.
// realtimeSinceStartup counts the frames' unscaled time, so a run is the same however fast it goes.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            realtimeSinceStartup += seconds;
            // Uncapped here; Unity clamps deltaTime to maximumDeltaTime.
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }
}
