// Stand-in for UnityEngine.Application, Screen and Debug (plain stand-in of the Unity engine).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        /// <summary>The save folder (setting UNITY_SAVE_DIR in the player).</summary>
        public static string persistentDataPath = Path.GetFullPath("save");
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static string version = "1.0.0";
        public static bool isPlaying = true;
        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>A device would open a browser; here the URL is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi = 96f;
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the player points it at standard error, null keeps it quiet.</summary>
        public static TextWriter output = Console.Error;
        /// <summary>Exceptions thrown in messages and coroutines, which Unity logs and goes on.</summary>
        public static readonly List<Exception> exceptions = new List<Exception>();

        static void Write(string kind, object message)
        {
            if (output != null)
                output.WriteLine(kind + message);
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("error: ", message);
        }

        public static void LogException(Exception exception)
        {
            exceptions.Add(exception);
            Write("exception: ", exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f)
        {
        }
    }
}
