// Stand-in for UnityEngine's Debug (Unity 4 API): lines go to Engine.Log, the console and the log callback.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Engine.Write(Text(message), "", LogType.Log); }
        public static void LogWarning(object message) { Engine.Write(Text(message), "", LogType.Warning); }
        public static void LogError(object message) { Engine.Write(Text(message), "", LogType.Error); }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
