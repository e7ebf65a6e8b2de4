// Stand-in for Unity (UnityEngine): Time, Application, Debug, PlayerPrefs, Input, Screen, SystemInfo,
// Handheld and the script attributes. Not Unity itself; a plain .NET replacement. Time is advanced by
// Engine's frame loop; PlayerPrefs are kept in a file under persistentDataPath so they last between runs.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_FixedTime, s_FixedAccumulator;
        internal static int s_FrameCount, s_FixedSteps;
        internal static bool s_InFixedStep;

        public static float time { get { return s_InFixedStep ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Unlike Unity, which reads the real clock here, this is the sum of the simulated frame
        /// lengths, so it moves only when Engine steps a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static int frameCount { get { return s_FrameCount; } }

        internal static void BeginFrame(float frame)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = frame;
            s_UnscaledTime += frame;
            s_DeltaTime = Math.Min(frame, maximumDeltaTime) * timeScale;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_FixedTime = s_FixedAccumulator = 0;
            s_FrameCount = s_FixedSteps = 0;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage
    {
        Arabic = 1, English = 10,
        French = 14, German, Indonesian = 20, Italian, Japanese, Korean,
        Portuguese = 28, Russian = 30, Spanish = 34,
        ChineseSimplified = 40, ChineseTraditional
    }

    public enum LogType { Error, Warning = 2, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_PersistentDataPath;

        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.1.9";
        public static string identifier { get; set; } = "com.example.runner";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isEditor { get { return false; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/'); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets").Replace('\\', '/'); } }

        /// <summary>On the stand-in: the folder named by UNITY_PERSISTENT_DATA_PATH, else files/ under the user's local data folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "runner-game", "files");
                    s_PersistentDataPath = path.Replace('\\', '/');
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
        }

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        /// <summary>Nothing is opened on the stand-in; the address is logged.</summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        /// <summary>
        /// Unlike Unity, where Quit ends the player, this only logs and sets Engine.QuitRequested;
        /// RunUntil and RunSeconds stop stepping when it is set.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        /// <summary>Where the log lines go (the console by default).</summary>
        public static Action<LogType, string> Writer = (type, text) =>
        {
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            Console.WriteLine(prefix + text);
        };

        static void Write(LogType type, string text, string stack)
        {
            lock (s_Lock)
            {
                Writer?.Invoke(type, text);
                Application.RaiseLog(text, stack ?? string.Empty, type);
            }
        }

        public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null", null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null", null); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null", null); }
        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace, exception.StackTrace);
        }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        static readonly object s_Lock = new object();
        static Store s_Store;
        static bool s_Dirty;

        /// <summary>
        /// Prefs are kept as indented JSON in this one file, not in the platform's own store that
        /// Unity uses.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (s_Store == null)
                {
                    string path = FilePath;
                    s_Store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path), new JsonSerializerSettings()) ?? new Store() : new Store();
                }
                return s_Store;
            }
        }

        /// <summary>Forgets the loaded values, so that they are read again from persistentDataPath.</summary>
        internal static void Reload() { lock (s_Lock) { s_Store = null; s_Dirty = false; } }

        static void Remove(string key) { Data.Ints.Remove(key); Data.Floats.Remove(key); Data.Strings.Remove(key); }

        public static void SetInt(string key, int value) { lock (s_Lock) { Remove(key); Data.Ints[key] = value; s_Dirty = true; } }
        public static void SetString(string key, string value) { lock (s_Lock) { Remove(key); Data.Strings[key] = value ?? ""; s_Dirty = true; } }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { lock (s_Lock) { return Data.Ints.TryGetValue(key, out var v) ? v : defaultValue; } }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { lock (s_Lock) { return Data.Strings.TryGetValue(key, out var v) ? v : defaultValue; } }
        public static bool HasKey(string key) { lock (s_Lock) { return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key); } }
        public static void DeleteKey(string key) { lock (s_Lock) { Remove(key); s_Dirty = true; } }
        public static void DeleteAll() { lock (s_Lock) { s_Store = new Store(); s_Dirty = true; } }

        public static void Save()
        {
            lock (s_Lock)
            {
                if (s_Store == null) return;
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Store, Formatting.Indented, new JsonSerializerSettings()));
                s_Dirty = false;
            }
        }

        /// <summary>
        /// Engine.Step calls this at the end of every frame, so a change reaches the file in the
        /// frame that made it, not only at Save or quit as in Unity.
        /// </summary>
        internal static void FlushIfDirty() { if (s_Dirty) Save(); }
    }

    public enum KeyCode
    {
        Escape = 27,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6,
        C = 99, S = 115, V = 118, X = 120, Z = 122,
        Mouse0 = 323
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly List<KeyCode> s_Queued = new List<KeyCode>();

        /// <summary>Stand-in only: the host presses a key; it is down for the next frame and up the frame after.</summary>
        public static void PressKey(KeyCode key) { lock (s_Queued) s_Queued.Add(key); }

        internal static void BeginFrame()
        {
            s_Up.Clear();
            s_Up.UnionWith(s_Held);
            s_Held.Clear();
            s_Down.Clear();
            lock (s_Queued)
            {
                s_Down.UnionWith(s_Queued);
                s_Queued.Clear();
            }
            s_Held.UnionWith(s_Down);
            s_Up.ExceptWith(s_Down);
        }

        /// <summary>
        /// No release is modelled, so a pressed key counts as held only in its press frame; Unity
        /// reports a key held until it is released.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Always 0 in this stub; Unity reports the touches on the screen.
        /// </summary>
        public static int touchCount { get { return 0; } }
    }

    public static class Screen
    {
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 1280;
        public static float dpi { get; set; } = 320f;
    }

    public static class SystemInfo
    {
        static string s_DeviceId;

        /// <summary>Made once on this machine and kept in persistentDataPath.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    string path = Path.Combine(Application.persistentDataPath, "device-id");
                    if (File.Exists(path)) s_DeviceId = File.ReadAllText(path).Trim();
                    if (string.IsNullOrEmpty(s_DeviceId))
                    {
                        s_DeviceId = Guid.NewGuid().ToString("N");
                        File.WriteAllText(path, s_DeviceId);
                    }
                }
                return s_DeviceId;
            }
        }
        internal static void Reload() { s_DeviceId = null; }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs; Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The header text is ignored here; Unity keeps it to draw the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The bounds are ignored here; Unity keeps them to draw a slider in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ImageEffectTransformsToLDR : Attribute { }
}

namespace UnityEngine.Scripting
{
}
