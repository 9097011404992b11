// Stand-in for the engine's runtime services: Time (the player loop's clock), Screen, Input (fed
// by the host), Application, Debug and its logger, PlayerPrefs saved to a file, the Resources
// registry, and the settings classes the scripts touch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is the same clock as time and never restarts; Unity resets it when a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        /// <summary>
        /// This is not smoothed here; Unity averages it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        /// <summary>Real seconds since start, advanced with the loop so tests stay deterministic.</summary>
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
            time += deltaTime;
        }
        internal static void ResetClock() { deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; }
    }

    [Serializable]
    public struct Resolution { public int width, height, refreshRate; }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get; private set; } = 750;
        public static int height { get; private set; } = 1334;
        public static bool fullScreen { get; set; } = true;
        public static float dpi { get; set; } = 326;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
        public static Rect safeArea { get; set; } = new Rect(0, 0, 750, 1334);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int w, int h, bool full)
        {
            width = w; height = h; fullScreen = full;
            safeArea = new Rect(0, 0, w, h);
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119, Mouse0 = 323, Mouse1 = 324 }

    /// <summary>Input state; the host sets it between frames through the internal methods.</summary>
    public static class Input
    {
        static Vector3 mouse;
        static bool held, down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly Queue<Action> pending = new Queue<Action>();

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is tracked, so any other button reads false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKey(KeyCode k) => keysHeld.Contains(k);
        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
        public static bool GetKeyUp(KeyCode k) => keysUp.Contains(k);
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0;
        /// <summary>
        /// This gives the same value as GetAxis here, unlike Unity, where only GetAxis is smoothed.
        /// </summary>
        public static float GetAxisRaw(string name) => GetAxis(name);
        /// <summary>
        /// A held or just-released mouse counts as one touch here; Unity counts only touches the
        /// device reports.
        /// </summary>
        public static int touchCount => held || up ? 1 : 0;
        public static bool touchSupported => true;
        public static bool multiTouchEnabled { get; set; }

        // ---- host side: each call takes effect at the start of the next frame ----
        public static void QueueMouseDown(Vector3 pos) => pending.Enqueue(() => { mouse = pos; held = true; down = true; });
        public static void QueueMouseMove(Vector3 pos) => pending.Enqueue(() => { mouse = pos; });
        public static void QueueMouseUp(Vector3 pos) => pending.Enqueue(() => { mouse = pos; held = false; up = true; });
        public static void QueueKey(KeyCode k) => pending.Enqueue(() => { keysDown.Add(k); keysUp.Add(k); });
        public static void QueueAxis(string name, float value) => pending.Enqueue(() => axes[name] = value);

        internal static void BeginFrame()
        {
            if (pending.Count > 0) pending.Dequeue()();
        }
        internal static void EndFrame()
        {
            down = up = false;
            keysDown.Clear(); keysUp.Clear();
            axes.Clear();
        }
        public static bool HasPending => pending.Count > 0;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string msg, string stack, LogType type) => logMessageReceived?.Invoke(msg, stack, type);

        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The device this build runs as (Android, as the game's back key and ads expect).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static string version => "1.0";
        public static string identifier => "com.example.parkgame";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
        public static bool runInBackground { get; set; }
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "parkgame");
        public static string dataPath => Environment.GetEnvironmentVariable("GAME_ASSETS_PATH") ?? Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();

        /// <summary>The URLs opened, in order (the device's browser is not here).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL " + url); }
        public static bool quitCalled { get; private set; }
        public static void Quit() { quitCalled = true; EngineLoop.quitRequested = true; }
    }

    public enum SystemLanguage { English = 10, Japanese = 22, ChineseSimplified = 40, ChineseTraditional = 41 }

    public interface ILogger { bool logEnabled { get; set; } }
    class Logger : ILogger { public bool logEnabled { get; set; } = true; }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        /// <summary>Where log lines go (standard output by default; the host may replace it).</summary>
        public static Action<LogType, string> sink = (t, m) => Console.WriteLine((t == LogType.Log ? "" : "[" + t + "] ") + m);
        public static bool isDebugBuild => true;

        static void Write(LogType type, object message, string stack = "")
        {
            var text = message?.ToString() ?? "Null";
            if (type == LogType.Error || type == LogType.Exception) EngineLoop.errors.Add(text);
            // with the logger off, errors still reach standard error (the device's own log)
            if (!unityLogger.logEnabled) { if (type == LogType.Error) Console.Error.WriteLine("[Error] " + text); return; }
            sink?.Invoke(type, text);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception e)
        {
            EngineLoop.errors.Add(e.ToString());
            if (!unityLogger.logEnabled) { Console.Error.WriteLine(e); return; }
            sink?.Invoke(LogType.Exception, e.ToString());
            Application.RaiseLog(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
        }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        /// <summary>
        /// These draw nothing; Unity shows the lines in the editor's views.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 b) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d) { }
    }

    /// <summary>Key-value store kept in a file (path from PLAYERPREFS_PATH); Save writes it.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        public static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath) Load();
                return values;
            }
        }

        /// <summary>Reads the file again (as a new process would).</summary>
        public static void Load()
        {
            loadedFrom = FilePath;
            values = new Dictionary<string, object>();
            if (!File.Exists(loadedFrom)) return;
            foreach (var line in File.ReadAllLines(loadedFrom, Encoding.UTF8))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                var key = Unescape(parts[0]);
                switch (parts[1])
                {
                    case "int": values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture); break;
                    case "float": values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture); break;
                    default: values[key] = Unescape(parts[2]); break;
                }
            }
        }

        /// <summary>
        /// Only this call writes the file; Unity also saves PlayerPrefs when the application quits.
        /// </summary>
        public static void Save()
        {
            var path = FilePath;
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            var lines = Values.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv =>
                Escape(kv.Key) + "\t" + (kv.Value is int i ? "int\t" + i.ToString(CultureInfo.InvariantCulture)
                : kv.Value is float f ? "float\t" + f.ToString("R", CultureInfo.InvariantCulture)
                : "string\t" + Escape((string)kv.Value)));
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    /// <summary>Assets by path, as the host registers them; Load returns null for anything else.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();
        public static void Register(string path, Object asset)
        {
            if (!assets.TryGetValue(path, out var list)) assets[path] = list = new List<Object>();
            list.Add(asset);
        }
        public static void Clear() => assets.Clear();
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (path == null || !assets.TryGetValue(path, out var list)) return null;
            return list.FirstOrDefault(a => a && type.IsInstanceOfType(a));
        }
        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(kv => kv.Key == path || kv.Key.StartsWith(path + "/")).SelectMany(kv => kv.Value).OfType<T>().ToArray();
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
        /// <summary>
        /// This unloads nothing in this stub, unlike Unity, which frees the asset's loaded data.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
        /// <summary>
        /// This is a fixed value, the same on every run; Unity gives one per device.
        /// </summary>
        public static string deviceUniqueIdentifier => "0000";
        public static string deviceModel => "stand-in";
        public static int systemMemorySize => 4096;
        public static string operatingSystem => "Android OS";
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static float shadowDistance { get; set; } = 150;
        public static float lodBias { get; set; } = 1;
    }
    public enum ShadowQuality { Disable, HardOnly, All }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static Color ambientLight { get; set; }
        public static float ambientIntensity { get; set; } = 1;
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static FogMode fogMode { get; set; }
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
    }

    // ---- inspector attributes ----
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute { public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }
}
