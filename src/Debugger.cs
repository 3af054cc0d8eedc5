using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logging facade over Debug, and the in-memory list of log entries the on-screen console keeps
/// in step with its text.
/// </summary>
public static class Debugger
{
    /// <summary>
    /// One logged message with the colour the console shows it in.
    /// </summary>
    public class Log
    {
        public string condition;
        public string stackTrace;
        public LogType type;
        public string colorHex;
    }

    private static List<Log> logs = new List<Log>();

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    /// <summary>
    /// Appends an entry at the end of the list.
    /// </summary>
    public static void AddLog(string condition, string stackTrace, LogType type, string colorHex)
    {
        logs.Add(new Log { condition = condition, stackTrace = stackTrace, type = type, colorHex = colorHex });
    }

    /// <summary>
    /// Drops the oldest entry when there are more than maxLines; true when one was dropped.
    /// </summary>
    public static bool PopFirstLog(int maxLines)
    {
        if (logs.Count <= maxLines)
        {
            return false;
        }

        logs.RemoveAt(0);
        return true;
    }

    public static int CountLog()
    {
        return logs.Count;
    }
}
