// Stand-in for the engine's static services (UnityEngine): Debug to the console, Time, Application paths under the current directory, Screen, Input without touches, Resources without assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// The context argument of every overload is dropped here; in Unity it picks the object
        /// that clicking the console entry highlights.
        /// </summary>
        static void Write(LogType type, object message)
        {
            var text = message == null ? "Null" : message.ToString();
            var line = type == LogType.Log ? text : type + ": " + text;
            if (type == LogType.Log) Console.Out.WriteLine(line); else Console.Error.WriteLine(line);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }
        public static void LogAssertion(object message, Object context) { Write(LogType.Assert, message); }

        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write(LogType.Assert, string.Format(format, args)); }

        /// <summary>
        /// Break and DrawLine do nothing here; in the Unity editor Break pauses play mode and
        /// DrawLine draws into the Scene view.
        /// </summary>
        public static void Break() { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Time
    {
        static float timeValue;
        static float unscaledTimeValue;
        static float deltaTimeValue;
        static float levelLoadTime;

        public static float time { get { return timeValue; } }
        public static float deltaTime { get { return deltaTimeValue * timeScale; } }
        public static float unscaledTime { get { return unscaledTimeValue; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)PlayerLoopRunner.Clock.Elapsed.TotalSeconds; } }
        public static float timeSinceLevelLoad { get { return timeValue - levelLoadTime; } }

        /// <summary>
        /// The step is taken uncapped here; Unity clamps each frame's step to
        /// Time.maximumDeltaTime.
        /// </summary>
        internal static void BeginFrame(float delta)
        {
            frameCount++;
            deltaTimeValue = delta;
            unscaledTimeValue += delta;
            timeValue += delta * timeScale;
        }

        internal static void LevelLoaded() { levelLoadTime = timeValue; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }

    public static class Application
    {
        /// <summary>
        /// Each path is a folder under the process's working directory, created when read; Unity
        /// returns locations fixed by the platform.
        /// </summary>
        static string Folder(string name)
        {
            var path = Path.Combine(Directory.GetCurrentDirectory(), name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath { get { return Folder("PersistentData"); } }
        public static string temporaryCachePath { get { return Folder("TemporaryCache"); } }
        public static string streamingAssetsPath { get { return Folder("StreamingAssets"); } }

        public static int targetFrameRate { get; set; } = -1;
        public static bool isShowingSplashScreen { get { return false; } }
        /// <summary>
        /// platform, systemLanguage, version and identifier are fixed here; Unity reads them from
        /// the device and the build.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.game"; } }

        /// <summary>
        /// OpenURL only logs the address here; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) Lifecycle.Call(b, "OnApplicationQuit");
            PlayerLoopRunner.QuitRequested = true;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// width and height are settable and start at fixed sizes here; in Unity they are read-only
        /// and give the real screen or window size.
        /// </summary>
        public static int width { get; set; } = 1136;
        public static int height { get; set; } = 640;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static Touch[] touches { get { return new Touch[0]; } }
        /// <summary>
        /// The mouse stays at zero and no key or mouse button ever reads as pressed here; Unity
        /// reports the device's real input.
        /// </summary>
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
    }

    // No assets ship here, so nothing loads from Resources.
    public static class Resources
    {
        public static Object Load(string path) { return null; }
        public static T Load<T>(string path) where T : Object { return null; }
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(null); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(null); }
        public static T GetBuiltinResource<T>(string path) where T : Object { return null; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(() => true, null); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Object.FindAll(typeof(T)).Cast<T>().ToArray(); }
    }

    // Values kept in a file under the persistent data path.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    var c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }

        /// <summary>
        /// Each change writes the whole file at once here; Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }

        static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

        public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s" + value); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            var v = Get(key);
            int result;
            return v != null && v[0] == 'i' && int.TryParse(v.Substring(1), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            var v = Get(key);
            return v != null && v[0] == 's' ? v.Substring(1) : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    public static class QualitySettings
    {
        public static int asyncUploadTimeSlice { get; set; } = 2;
    }
}
