/*
 * Static Log and LogError take a key and a value and return early when the key is null or empty.
 */
using UnityEngine;

public class LorrorixLog
{
    public static void Log(string key, string value)
    {
        if (string.IsNullOrEmpty(key))
            return;
    }

    public static void LogError(string key, string value)
    {
        if (string.IsNullOrEmpty(key))
            return;
    }
}
