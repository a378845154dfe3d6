// Stand-in for the Unity engine: application, debug log, PlayerPrefs, analytics, remote settings and WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Application
    {
        public static event Action quitting;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath =>
            Directory.CreateDirectory(Environment.GetEnvironmentVariable("HOME") + "/.config/unity3d/Selvoza/TradingMillionaire").FullName;

        public static string streamingAssetsPath => AppContext.BaseDirectory + "StreamingAssets";

        public static bool isPlaying => true;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        /// <summary>
        /// Unlike Unity, where Quit ends the player, this stub sends OnApplicationQuit, raises
        /// quitting, destroys every root object, saves and drops the PlayerPrefs store and resets
        /// the static stubs, so a later start begins from a fresh state.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in MonoBehaviour._all.Where(b => b._awoken && b.gameObject.Live && b.gameObject.activeInHierarchy).ToList())
            {
                b.Send("OnApplicationQuit");
            }
            quitting?.Invoke();
            foreach (GameObject g in GameObject._all.Where(g => g.transform._parent == null).OrderBy(g => g._scene == "DontDestroyOnLoad").ToList())
            {
                Object.DestroyNow(g);
            }
            Object.DestroyPending();
            PlayerPrefs.Save();
            PlayerPrefs._store = null;
            SceneManager.Reset();
            Coroutine.Reset();
            Time.Reset();
            Input.Reset();
            RemoteSettings.Reset();
        }
    }

    /// <summary>
    /// All three methods write only the message to the console and ignore context, unlike Unity,
    /// which tags each entry with its log type.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.WriteLine(message);

        public static void LogWarning(object message, Object context = null) => Console.WriteLine(message);

        public static void LogError(object message, Object context = null) => Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        internal static Store _store;
        static readonly JsonSerializerOptions _options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

        internal class Store
        {
            public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
        }

        static string Path => Application.persistentDataPath + "/prefs";

        static Store S => _store ??= File.Exists(Path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(Path), _options) : new Store();

        static void Set<T>(Dictionary<string, T> values, string key, T value)
        {
            DeleteKey(key);
            values[key] = value;
        }

        static void DeleteKey(string key)
        {
            S.Int.Remove(key);
            S.Float.Remove(key);
            S.String.Remove(key);
        }

        public static bool HasKey(string key) => S.Int.ContainsKey(key) || S.Float.ContainsKey(key) || S.String.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => S.Int.TryGetValue(key, out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) => S.Float.TryGetValue(key, out float v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue = "") => S.String.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Set(S.Int, key, value);

        public static void SetFloat(string key, float value) => Set(S.Float, key, value);

        public static void SetString(string key, string value) => Set(S.String, key, value);

        public static void Save() => File.WriteAllText(Path, JsonSerializer.Serialize(S, _options));
    }

    public static class RemoteSettings
    {
        static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        internal static void Reset() => Updated = null;

        public static void Load(string path)
        {
            string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            _values.Clear();
            foreach (string line in File.ReadAllLines(path))
            {
                int equal = line.IndexOf('=');
                if (equal > 0)
                {
                    string value = line.Substring(equal + 1).Trim();
                    _values[line.Substring(0, equal).Trim()] = value.StartsWith("file://./") ? "file://" + folder + "/" + value.Substring(9) : value;
                }
            }
            Updated?.Invoke();
        }

        public static bool HasKey(string key) => _values.ContainsKey(key);

        public static string GetString(string key) => _values.TryGetValue(key, out string value) ? value : "";
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient _http = new HttpClient();
        readonly Task _task;
        byte[] _bytes = new byte[0];

        public WWW(string url)
        {
            _task = Task.Run(async () =>
            {
                try
                {
                    _bytes = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)
                        ? File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7)))
                        : await _http.GetByteArrayAsync(url);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        public bool isDone => _task.IsCompleted;

        public string error { get; private set; }

        /// <summary>
        /// Unlike Unity, where keepWaiting lets a coroutine resume on a later frame, this getter
        /// blocks the calling thread until the download ends.
        /// </summary>
        public override bool keepWaiting
        {
            get
            {
                _task.Wait();
                return false;
            }
        }

        public byte[] bytes => _bytes;

        public string text => Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(_bytes);
                return texture;
            }
        }

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>
    /// CustomEvent only prints the event name and its data instead of sending them, and returns
    /// nothing, unlike Unity, which returns an AnalyticsResult.
    /// </summary>
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Console.WriteLine("Analytics: " + customEventName + (eventData == null ? ""
                : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}"));
        }
    }
}

namespace UnityEngine.Analytics.Experimental
{
    public static class AnalyticsEvent
    {
        public static void TutorialStart() => Analytics.CustomEvent("tutorial_start");

        public static void TutorialComplete() => Analytics.CustomEvent("tutorial_complete");
    }
}
