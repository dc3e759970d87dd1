// Stand-in for Unity's Application, Debug, Time, Input, Screen, PlayerPrefs, SystemInfo and the
// Android bridge. Paths come from environment variables (UNITY_DATA_PATH,
// UNITY_PERSISTENT_DATA_PATH, UNITY_TEMPORARY_CACHE_PATH, UNITY_STREAMING_ASSETS_PATH) with
// defaults, so runs and tests can use their own folders.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Told of every Debug message; errors and exceptions come with a stack trace.
        /// </summary>
        public static event LogCallback logMessageReceived;

        internal static void Logged(object message, LogType type)
        {
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
            logMessageReceived?.Invoke(message + "", type == LogType.Error || type == LogType.Exception ? Environment.StackTrace : "", type);
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Every URL given to OpenURL, oldest first; nothing is opened.
        /// </summary>
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>
        /// The game's Assets folder: src/Assets of the checkout this runs from.
        /// </summary>
        public static string dataPath
        {
            get { return Setting("UNITY_DATA_PATH", FindAssets); }
        }

        public static string streamingAssetsPath
        {
            get { return Setting("UNITY_STREAMING_ASSETS_PATH", () => dataPath + "/StreamingAssets"); }
        }

        public static string persistentDataPath
        {
            get { return Folder(Setting("UNITY_PERSISTENT_DATA_PATH", () => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Call911"))); }
        }

        public static string temporaryCachePath
        {
            get { return Folder(Setting("UNITY_TEMPORARY_CACHE_PATH", () => Path.Combine(Path.GetTempPath(), "Call911"))); }
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
        }

        public static void Quit()
        {
            Engine.quitRequested = true;
        }

        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        /// <summary>
        /// Nothing is rendered, so the picture is a blank 1x1 PNG.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
        }

        private static string Setting(string variable, Func<string> fallback)
        {
            string value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? fallback() : value;
        }

        private static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return Path.GetFullPath(path);
        }

        private static string FindAssets()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string assets = Path.Combine(dir.FullName, "src", "Assets");
                if (Directory.Exists(assets))
                {
                    return assets;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets");
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Logged(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Logged(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Logged(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Logged(exception, LogType.Exception);
        }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return Environment.StackTrace;
        }
    }

    /// <summary>
    /// Game time advances by the delta the host gives each frame.
    /// </summary>
    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        internal static void Advance(float delta)
        {
            deltaTime = delta;
            time += delta;
            unscaledTime += delta;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        Space = 32,
        O = 111,
        P = 112,
        X = 120,
        Z = 122,
        Home = 278,
        Print = 316
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight
    }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    public class LocationService
    {
        public bool isEnabledByUser;
        public LocationInfo lastData;

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }

    /// <summary>
    /// Keys and mouse buttons are those the host's frame step names; the device readings are set by
    /// the host.
    /// </summary>
    public static class Input
    {
        public static Vector3 acceleration;
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
        public static readonly LocationService location = new LocationService();

        /// <summary>
        /// The screen shows the map one to one: the mouse is at the map point the host's
        /// Engine.mousePoint gives.
        /// </summary>
        public static Vector3 mousePosition
        {
            get { return Engine.mousePoint ?? Vector2.zero; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Engine.buttonsDown.Contains(button);
        }
    }

    /// <summary>
    /// A phone: 1080 x 1920 at 400 dpi, in portrait, until the host says otherwise.
    /// </summary>
    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static float dpi = 400;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Stand-in device"; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.txt under persistentDataPath, one "key, tab, value" line per entry,
    /// written on every change.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values().TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values()[key] = value;
            File.WriteAllLines(loadedFrom, values.Select(pair => Escape(pair.Key) + "\t" + Escape(pair.Value)));
        }

        private static Dictionary<string, string> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (path != loadedFrom)
            {
                loadedFrom = path;
                values = new Dictionary<string, string>();
                if (File.Exists(path))
                {
                    foreach (string[] pair in File.ReadAllLines(path).Select(line => line.Split('\t')))
                    {
                        values[Unescape(pair[0])] = Unescape(pair[1]);
                    }
                }
            }
            return values;
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        }

        private static string Unescape(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
        }
    }

    /// <summary>
    /// The Android bridge of a device that isn't here: an object stands for the activity and its
    /// content resolver, the system setting getInt answers is accelerometerRotation, and every
    /// other call answers the type's default.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>();
        }

        internal static T Answer<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The device's auto-rotate setting (Settings.System's accelerometer_rotation): 1 on, 0
        /// off. Set by the host, as Input.deviceOrientation is.
        /// </summary>
        public static int accelerometerRotation = 1;

        public AndroidJavaClass(string className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            return Answer<T>();
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return methodName == "getInt" ? (T)(object)accelerometerRotation : Answer<T>();
        }
    }
}
