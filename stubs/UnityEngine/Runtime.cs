// Stand-in for the Unity engine's runtime services: Time, Debug, Application, PlayerPrefs (kept in a file), SystemInfo, Screen, Input, Resources, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        /// <summary>
        /// Not reset on scene load, so it equals total scaled time, unlike Unity.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            unscaledTime += dt; time += deltaTime; frameCount++;
        }
        internal static void Reset() { time = unscaledTime = deltaTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        public static bool isDebugBuild = true;
        /// <summary>Every line logged, for whoever watches the log (the Player prints them).</summary>
        public static event Action<LogType, string> Logged;
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Logged != null) Logged(type, text);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
        public static void LogException(Exception e, Object context) { Write(LogType.Exception, e); }
        public static void Break() { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default(Color), float d = 0f) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c = default(Color), float d = 0f) { }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, Japanese, Korean, Thai, Vietnamese, Indonesian, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static partial class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static string version = "1.0.0";
        public static string identifier = "com.example.cafe";
        public static string productName = "Cafe";
        public static int targetFrameRate = 30;
        public static bool runInBackground;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string persistentDataPath
        {
            get { string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA") ?? Path.Combine(Path.GetTempPath(), "cafe-data"); Directory.CreateDirectory(p); return p; }
        }
        public static string temporaryCachePath { get { return persistentDataPath; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        /// <summary>Addresses the game asked the system to open (a browser, a store page).</summary>
        public static readonly List<string> openedUrls = new List<string>();
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
        public static bool quitRequested;
        public static void Quit() { quitRequested = true; }
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> values;
        /// <summary>The file the prefs live in: PLAYER_PREFS, else a new one in the temp folder for each run, as on a new install.</summary>
        public static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? Path.Combine(Path.GetTempPath(), "cafe-playerprefs-" + Environment.ProcessId + ".json"); }
        }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }
        /// <summary>Forgets what was read, so the file is read again (a new run of the game).</summary>
        public static void Reload() { values = null; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
        /// <summary>
        /// Writes the file on every change, whereas Unity writes only on Save or quit.
        /// </summary>
        static void Set(string key, string v) { Values[key] = v; Save(); }
        public static void SetString(string key, string v) { Set(key, v); }
        public static void SetInt(string key, int v) { Set(key, v.ToString()); }
        public static void SetFloat(string key, float v) { Set(key, v.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static string GetString(string key, string def = "") { string v; return Values.TryGetValue(key, out v) ? v : def; }
        /// <summary>
        /// Values are stored as strings, so a key set with SetString("5") reads back here as 5,
        /// where Unity would return the default for the wrong type.
        /// </summary>
        public static int GetInt(string key, int def = 0) { string v; int i; return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : def; }
        public static float GetFloat(string key, float def = 0f)
        {
            string v; float f;
            return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : def;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static partial class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("DEVICE_ID") ?? Environment.MachineName; } }
        public static string deviceModel { get { return "Player"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static partial class Screen
    {
        public static int width = 1280, height = 720;
        public static int sleepTimeout;
        public static float dpi = 160;
    }
    public static partial class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public partial struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }
    public enum KeyCode { None, Escape, Space, Return, Backspace, Mouse0 }

    /// <summary>The touch screen and the mouse; the Player sets what is pressed.</summary>
    public static partial class Input
    {
        public static readonly List<Touch> touches = new List<Touch>();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int i) { return touches[i]; }
        public static bool simulateMouseWithTouches;
        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition;
        public static readonly HashSet<int> buttonsDown = new HashSet<int>(), buttonsHeld = new HashSet<int>(), buttonsUp = new HashSet<int>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        public static bool GetMouseButtonDown(int b) { return buttonsDown.Contains(b); }
        public static bool GetMouseButton(int b) { return buttonsHeld.Contains(b); }
        public static bool GetMouseButtonUp(int b) { return buttonsUp.Contains(b); }
        public static bool GetKeyDown(KeyCode k) { return keysDown.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return keysUp.Contains(k); }
        /// <summary>
        /// Always false and GetAxis always zero, unlike Unity, which reports the real input state.
        /// </summary>
        public static bool GetKey(KeyCode k) { return false; }
        public static float GetAxis(string name) { return 0f; }
    }

    public partial class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); } }
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done;
        internal Func<float> getProgress;
        public bool allowSceneActivation = true;
        public int priority;
        /// <summary>
        /// An operation with no condition is done at once, so Resources.LoadAsync finishes before
        /// it is returned.
        /// </summary>
        public bool isDone { get { return done == null || done(); } }
        public float progress { get { return getProgress != null ? getProgress() : isDone ? 1f : 0f; } }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset;
    }

    public static partial class Resources
    {
        /// <summary>Where the game's Resources folder was copied (next to the program).</summary>
        public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type) { return Assets.Load(path, type); }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
        public static void UnloadAsset(Object o) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public partial struct Scene
    {
        public string name;
        public bool isLoaded { get { return true; } }
        public int buildIndex;
    }
    public static partial class SceneManager
    {
        public static void LoadScene(string name) { Engine.RequestScene(name); }
        /// <summary>
        /// The mode is ignored, so Additive replaces the scene as Single does, and sceneLoaded
        /// always reports Single.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) { Engine.RequestScene(name); }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            bool loaded = false;
            op.getProgress = () => loaded ? 1f : op.allowSceneActivation ? 0.9f : 0.9f;
            op.done = () => loaded;
            Action wait = null;
            wait = () => { if (op.allowSceneActivation) { loaded = true; Engine.RequestScene(name); } else Engine.ScheduleFrame(wait); };
            Engine.ScheduleFrame(wait);
            return op;
        }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(string name) { if (sceneLoaded != null) sceneLoaded(new Scene { name = name }, LoadSceneMode.Single); }
    }
}
