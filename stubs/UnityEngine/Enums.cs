// Stand-in for UnityEngine's enums KeyCode, TouchPhase, RuntimePlatform, LogType, SendMessageOptions and TextAnchor (Unity 4 API).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, D = 100, L = 108, P = 112, S = 115, LeftControl = 306
    }

    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public enum RuntimePlatform
    {
        WindowsEditor, LinuxPlayer
    }

    public enum LogType { Error, Warning, Log, Exception }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum TextAnchor
    {
        UpperLeft, MiddleLeft, MiddleCenter, MiddleRight
    }

    public sealed class ExecuteInEditMode : System.Attribute
    {
    }
}
