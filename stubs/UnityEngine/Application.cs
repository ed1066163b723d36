// Stand-in for UnityEngine's Application (Unity 4 API): settings from the environment, LoadLevel through Engine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out p) ? p : RuntimePlatform.LinuxPlayer;
            }
        }

        // The web page the player runs in (UNITY_ABSOLUTE_URL); none by default.
        public static string absoluteURL { get { return Environment.GetEnvironmentVariable("UNITY_ABSOLUTE_URL") ?? ""; } }
        public static bool isWebPlayer { get { return false; } }
        public static string loadedLevelName { get; internal set; } = "";

        public static void LoadLevel(string name) { Engine.RequestLoad(name); }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL " + url); }
        public static void ExternalEval(string script) { Console.WriteLine("Application.ExternalEval " + script); }

        public static void ExternalCall(string functionName, params object[] args)
        {
            Console.WriteLine("Application.ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
        }

        // As in Unity 4, one handler at a time: a new registration replaces the previous one.
        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
    }
}
