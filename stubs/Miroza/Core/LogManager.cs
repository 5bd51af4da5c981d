// Working replacement of the maker's LogManager, written from the game's callers: it writes to UnityEngine.Debug.
using System.Diagnostics;
using System.Reflection;

public static class LogManager
{
    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    /// <summary>Logs where the program is: the calling method.</summary>
    public static void LogStation()
    {
        MethodBase method = new StackFrame(1).GetMethod();
        UnityEngine.Debug.Log("station: " + (method == null ? "?" : method.DeclaringType + "." + method.Name));
    }
}
