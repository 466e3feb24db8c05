/*
 * Static logging entry points for messages, warnings, errors and enumerable data, called from the
 * managers and item classes.
 */
using System.Collections.Generic;

public static class MDebug
{
    public static void Log(string content)
    {
    }
    public static void LogWarning(string content)
    {
    }
    public static void LogError(string content)
    {
    }

    public static void Log<T>(IEnumerable<T> data)
    {
    }
}
