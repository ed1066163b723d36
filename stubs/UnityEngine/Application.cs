// Stand-in for UnityEngine's Application (Unity 4 API): settings from the environment, LoadLevel through Engine,
// and of the web page only the Kongregate page's answer to an initAPI eval.
using System;
using System.IO;
using System.Text.RegularExpressions;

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

        // The page answers initAPI('<object>', '<method>') by sending that method to that object on the next frame.
        public static void ExternalEval(string script)
        {
            Console.WriteLine("Application.ExternalEval " + script);
            Match init = Regex.Match(script, @"initAPI\('([^']*)',\s*'([^']*)'\)");
            if (init.Success)
                Engine.NextFrame(() => GameObject.Find(init.Groups[1].Value)?.SendMessage(init.Groups[2].Value));
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
            Console.WriteLine("Application.ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
        }

        // As in Unity 4, one handler at a time: a new registration replaces the previous one.
        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
    }
}
