// Stand-in for Unity's Application, Time, Debug, Screen, PlayerPrefs and Resources (part of the Unity engine stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Application, Time, Debug, Screen, PlayerPrefs and Resources with static
    /// state that the internal Reset methods clear between runs. Time moves only when Advance is
    /// called with a step. Debug writes each message to the console and passes it to Application's
    /// log event. PlayerPrefs keep a JSON file in the persistent data folder. Resources reads files
    /// copied under the output's Resources folder, answers registered assets first, and keeps each
    /// asset it made per path.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        static readonly List<string> openedUrls = new();
        static readonly System.Net.Http.HttpClient browser = new();

        public static event Action quitting;
        public static event Application.LogCallback logMessageReceived;
        public static event Action<string> deepLinkActivated;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Fixed values here: isPlaying is always true and isEditor always false, whereas in
        /// Unity's editor isEditor is true and isPlaying is false outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor => false;

        /// <summary>A scene is in the build when the start or the tests registered what it holds.</summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneState.Builders.ContainsKey(levelName);

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        // The player settings' bundle version and identifier.
        public static string version => "1.0.0";
        public static string identifier => "com.talrelin.bignumbers";
        public static string productName => "BigNumbers";
        /// <summary>-1: the platform's default; the simulated frames do not follow it.</summary>
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>The language of the machine's user interface culture (Unknown for the invariant culture).</summary>
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ', '(')[0], out SystemLanguage language) ? language : SystemLanguage.Unknown;

        /// <summary>Set by the environment variable UNITY_PERSISTENT_DATA_PATH (the tests give each test its own folder).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "BigNumbers");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The OS browser's stand-in: the URL is printed and kept; a loopback http URL is fetched as a browser would, following redirects.</summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Console.WriteLine($"[OpenURL] {url}");
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.Scheme == "http" && uri.IsLoopback)
            {
                Host.BeginWork();
                System.Threading.Tasks.Task.Run(() => browser.GetAsync(uri)).ContinueWith(t => { Host.EndWork(); return t.Exception; });
            }
        }

        public static IReadOnlyList<string> OpenedUrls => openedUrls;

        /// <summary>The deep link the application was launched or last activated with ("" if none): the host hands it in.</summary>
        public static string absoluteURL { get; private set; } = "";

        internal static void ActivateDeepLink(string url)
        {
            absoluteURL = url;
            deepLinkActivated?.Invoke(url);
        }

        /// <summary>Whether the device is online: the host sets it (Host.SetOnline).</summary>
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void Quit() => Host.Quit();

        internal static void RaiseQuitting() => quitting?.Invoke();

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void Reset()
        {
            openedUrls.Clear();
            platform = RuntimePlatform.LinuxPlayer;
            absoluteURL = "";
            targetFrameRate = -1;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Time
    {
        public static int frameCount { get; private set; }
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Equal to time here, whereas in Unity it starts again from zero each time a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad => time;

        internal static void Reset()
        {
            frameCount = 0;
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f;
            timeScale = 1f;
        }

        /// <summary>
        /// Every clock, realtimeSinceStartup included, moves only by the given step and not by
        /// wall-clock time as in Unity; with timeScale 0.5 and a step of 0.02, time grows by 0.01
        /// while unscaledTime grows by 0.02.
        /// </summary>
        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here, whereas Unity returns true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored here; Unity's editor uses it to highlight that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogAssertion(object message) => Write(LogType.Assert, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, message);
        }

        static void Write(LogType type, object message)
        {
            string text = message is Exception e ? $"{e.GetType().Name}: {e.Message}" : message?.ToString() ?? "Null";
            string stackTrace = (message as Exception)?.StackTrace ?? "";
            string prefix = type switch
            {
                LogType.Warning => "Warning: ",
                LogType.Error => "Error: ",
                LogType.Assert => "Assert: ",
                LogType.Exception => "Exception: ",
                _ => "",
            };
            Console.Out.WriteLine(prefix + text);
            if (type == LogType.Exception) Console.Out.WriteLine(stackTrace);
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A 1920x1080 display without notch; turned to a portrait orientation, it is 1080 wide and 1920 high.</summary>
    public static class Screen
    {
        static ScreenOrientation current = ScreenOrientation.LandscapeLeft;

        static bool Portrait => current == ScreenOrientation.Portrait || current == ScreenOrientation.PortraitUpsideDown;

        public static int width => Portrait ? 1080 : 1920;
        public static int height => Portrait ? 1920 : 1080;
        public static float dpi => 96f;
        public static Rect safeArea => new(0, 0, width, height);
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        /// <summary>AutoRotation keeps the current orientation: the device is not turned.</summary>
        public static ScreenOrientation orientation
        {
            get => current;
            set
            {
                if (value != ScreenOrientation.AutoRotation) current = value;
            }
        }

        internal static void Reset()
        {
            current = ScreenOrientation.LandscapeLeft;
            sleepTimeout = SleepTimeout.SystemSetting;
            autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values => values ??= Load();

        static Dictionary<string, object> Load() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();

        internal static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is long or int ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is double or float ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));

        /// <summary>
        /// Each set, DeleteKey and DeleteAll rewrites the whole file at once, whereas Unity keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text) => data = System.Text.Encoding.UTF8.GetBytes(text);

        internal TextAsset(byte[] data) => this.data = data;

        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    /// <summary>Reads the files under the parts' Resources/ folders (copied to the output's Resources/), and the host's registered prefabs.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new();
        static readonly Dictionary<string, List<Object>> loaded = new();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Register(string path, Object asset) => registered[path] = asset;

        internal static void Reset() => loaded.Clear();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out Object asset))
            {
                if (type.IsInstanceOfType(asset)) return asset;
                return asset is GameObject go ? go.GetComponent(type) : null;
            }
            if (!loaded.TryGetValue(path, out List<Object> assets)) loaded[path] = assets = new List<Object>();
            asset = assets.FirstOrDefault(a => a && type.IsInstanceOfType(a));
            if (asset != null) return asset;
            string file = FindFile(path);
            if (file == null) return null;
            asset = Read(file, type);
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                assets.Add(asset);
            }
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder)
                .Select(f => Path.GetRelativePath(Root, Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f))).Replace('\\', '/'))
                .Distinct()
                .Select(Load<T>)
                .Where(a => a != null)
                .ToArray();
        }

        /// <summary>
        /// The asset is loaded at once and the request is already complete when returned, whereas
        /// in Unity it can finish only in a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load<T>(path) };
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }

        /// <summary>
        /// Does nothing here, whereas Unity frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }

        internal static string FindFile(string path)
        {
            string folder = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        // A .json file holds a ScriptableObject (its "m_Script" names the class when the caller asks for a base type; a string
        // names a referenced asset by its Resources path); a .wav an AudioClip; a .png a blank Sprite, or a blank texture of
        // its size as its main asset; a .ttf or .otf a blank Font; any file is a TextAsset.
        static Object Read(string file, Type type)
        {
            string extension = Path.GetExtension(file);
            if (type == typeof(AudioClip)) return extension == ".wav" ? AudioClip.FromWav(File.ReadAllBytes(file)) : null;
            if (type == typeof(Sprite))
            {
                if (extension != ".png") return null;
                Texture2D texture = ReadTexture(file);
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(Font) || (type == typeof(Object) && (extension == ".ttf" || extension == ".otf"))) return extension == ".ttf" || extension == ".otf" ? new Font() : null;
            if (type == typeof(Texture2D) || type == typeof(Texture) || (type == typeof(Object) && extension == ".png")) return extension == ".png" ? ReadTexture(file) : null;
            if (type == typeof(TextAsset) || (type == typeof(Object) && Path.GetExtension(file) != ".json")) return new TextAsset(File.ReadAllBytes(file));
            if (Path.GetExtension(file) != ".json") return null;
            string json = File.ReadAllText(file);
            string script = Newtonsoft.Json.Linq.JObject.Parse(json)["m_Script"]?.ToString();
            Type concrete = script != null ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).FirstOrDefault(t => t != null) : type;
            if (concrete == null || !typeof(ScriptableObject).IsAssignableFrom(concrete) || !type.IsAssignableFrom(concrete)) return null;
            ScriptableObject asset = ScriptableObject.CreateUnawoken(concrete);
            JsonConvert.PopulateObject(json, asset, FieldSerializer.AssetJsonSettings);
            return ScriptableObject.Wake(asset);
        }

        // A blank texture of the PNG's size (from its header).
        static Texture2D ReadTexture(string file)
        {
            byte[] png = File.ReadAllBytes(file);
            static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
            return png.Length >= 24 ? new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) : new Texture2D();
        }
    }
}
