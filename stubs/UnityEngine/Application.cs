// Stand-in for the Unity engine (UnityEngine.dll): Application (folders, platform, quitting, scene loading, log callback).
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        public static string dataPath { get { return Engine.DataPath; } }
        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Engine.StreamingAssetsPath ?? Engine.DataPath + "/StreamingAssets"; } }

        /// <summary>A desktop player: not Android, not iPhone.</summary>
        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }

        public static bool isPlaying { get { return true; } }

        public static int targetFrameRate = -1;

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }

        /// <summary>Loads the scene at the start of the next frame (Engine.LoadScene builds it).</summary>
        public static void LoadLevelAdditive(string name)
        {
            Engine.QueueScene(name);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Engine.QueueScene(name);
        }
    }
}
