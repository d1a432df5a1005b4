// Stand-in for the Bugly crash-report SDK's BuglyAgent: a reported exception is written to the log
// (there is no crash-report service here).
using System;

public static class BuglyAgent
{
    public static void ReportException(Exception e, string message)
    {
        UnityEngine.Debug.LogError("[Bugly] " + message + ": " + e);
    }
}
