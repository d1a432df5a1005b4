/// <summary>
/// The game's console logger (global namespace). Log and LogWarning are written only while
/// EnableLog is on; errors are always written. Every line also reaches BSLog's file through
/// Unity's log callback.
/// </summary>
public static class Debugger
{
    public static bool EnableLog = false;

    public static void Log(string msg)
    {
        if (EnableLog)
        {
            UnityEngine.Debug.Log(msg);
        }
    }

    public static void LogWarning(string msg)
    {
        if (EnableLog)
        {
            UnityEngine.Debug.LogWarning(msg);
        }
    }

    public static void LogError(string msg)
    {
        UnityEngine.Debug.LogError(msg);
    }
}
