// Stand-in for Unity's runtime services: Time, Debug, Application, SystemInfo, Screen, Input, PlayerPrefs, Caching, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityHost;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Not scaled here: timeScale changes only deltaTime, while Unity's time also slows or
        /// stops under timeScale.
        /// </summary>
        public static float time => Player.time;
        public static float deltaTime => Player.FrameTime * timeScale;
        public static float unscaledDeltaTime => Player.FrameTime;
        /// <summary>
        /// Same value as time here, unlike Unity, where it is real time since startup and runs
        /// apart from game time.
        /// </summary>
        public static float realtimeSinceStartup => Player.time;
        public static int frameCount => Player.frameCount;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public enum RuntimePlatform { WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath => Player.PersistentDataPath;
        /// <summary>
        /// Fixed here, while Unity reports the platform the build actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0.0";
        public static NetworkReachability internetReachability => Player.InternetReachability;
        public static int targetFrameRate { get; set; } = 30;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        public static void Quit() => Player.QuitRequested = true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "headless-" + Environment.MachineName;
        public static string deviceModel => "Headless";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 4096;
        public static string graphicsDeviceVersion => "None";
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class SleepTimeout { public const int NeverSleep = -1; }
    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 30 };
        /// <summary>
        /// The size changes at once here and fullscreen is ignored, whereas Unity applies a
        /// resolution switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) => Player.KeysDown.Contains(key);
        /// <summary>
        /// Always false in this stub, unlike Unity, which reports whether that mouse button was
        /// pressed in the frame.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => false;
    }

    /// <summary>Kept as JSON in persistentDataPath/PlayerPrefs.json, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Player.PersistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }

        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Player.PersistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
        /// <summary>Drops the in-memory copy, as a restart of the program would.</summary>
        public static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is long or int or double ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    public static class Caching
    {
        public static bool ClearCache() => true;
    }

    public static partial class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();
    }
}
