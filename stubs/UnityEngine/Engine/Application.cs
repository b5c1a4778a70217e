// Stand-in for UnityEngine.Application, Time and Debug: fixed frame time, log lines on standard output.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer,
        Android
    }

    public static class Application
    {
        /// <summary>The run plays the Unity editor when the environment variable UNITY_EDITOR is 1.</summary>
        public static bool isEditor
        {
            get { return Environment.GetEnvironmentVariable("UNITY_EDITOR") == "1"; }
        }

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer, whatever the machine; Unity reports the platform it runs on.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static string streamingAssetsPath
        {
            get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only prints it; Unity opens the address.
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime
        {
            // Always 1/30 s times timeScale; Unity measures each frame.
            get { return EngineLoop.FrameTime * timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return EngineLoop.FrameTime; }
        }

        public static float time { get; internal set; }

        public static float unscaledTime { get; internal set; }

        public static float realtimeSinceStartup
        {
            // Moves with the frames, not the wall clock as in Unity.
            get { return unscaledTime; }
        }

        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        private static readonly System.Collections.Generic.HashSet<string> Reported = new System.Collections.Generic.HashSet<string>();

        /// <summary>Logs an exception's type, message and place; the same one again is not printed twice.</summary>
        public static void LogException(Exception exception)
        {
            string where = exception.StackTrace?.Split('\n')[0].Trim() ?? string.Empty;
            string line = "Exception: " + exception.GetType().Name + ": " + exception.Message + " " + where;
            if (Reported.Add(line))
                Console.WriteLine(line);
        }
    }
}
