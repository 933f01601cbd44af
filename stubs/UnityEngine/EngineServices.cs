// Stand-in for the Unity engine, not the real one: Debug, Time, Input, Application, Resources,
// PlayerPrefs, SystemInfo and Screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Console-based copies of Unity's logging, timing, input, application, resource, player-prefs,
    /// device and screen services. Debug messages go to standard error and then to
    /// Application.logMessageReceived.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.Error.WriteLine(prefix + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
            Application.Raise(text, stackTrace, type);
        }
    }

    public static class Time
    {
        public static float time { get { return (float)Host.time; } }
        public static float deltaTime { get { return Host.deltaTime; } }
        /// <summary>
        /// This is the same value as time, whereas in Unity realtimeSinceStartup counts real time
        /// on its own.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Host.time; } }
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        A = 97, D = 100, F = 102, G, H, I, J, K, L, O = 111, P, S = 115, U = 117, Y = 121,
        UpArrow = 273,
        DownArrow = 274,
        Break = 318
    }

    public class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly List<KeyCode> queued = new List<KeyCode>();
        internal static Vector3 mousePos;
        internal static bool mouseButton;

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static Vector3 mousePosition { get { return mousePos; } }
        /// <summary>
        /// Any button other than 0 always gives false here, whereas Unity also reports the right
        /// and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }

        // A pressed key goes down at the next frame and up at the frame after.
        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            foreach (var k in queued.ToList())
            {
                if (!up.Contains(k) && !down.Contains(k))
                {
                    queued.Remove(k);
                    down.Add(k);
                }
            }
        }

        internal static void Clear()
        {
            down.Clear();
            up.Clear();
            queued.Clear();
            mousePos = Vector3.zero;
            mouseButton = false;
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        static bool raising;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler == null || raising)
            {
                return;
            }
            raising = true;
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            finally
            {
                raising = false;
            }
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }

        static string Folder(string variable, string fallback)
        {
            var path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.CurrentDirectory, fallback);
            }
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The folder comes from an environment variable or sits under the current directory, and
        /// it is created on each read, whereas Unity gives a fixed per-platform folder.
        /// </summary>
        public static string persistentDataPath { get { return Folder("PERSISTENT_DATA_PATH", "persistent"); } }
        public static string streamingAssetsPath { get { return Folder("STREAMING_ASSETS_PATH", "StreamingAssets"); } }

        /// <summary>
        /// This only sets a flag, whereas Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            Host.QuitRequested = true;
        }

        /// <summary>
        /// This only records and logs the URL, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Host.LastOpenedUrl = url;
            Debug.Log("OpenURL: " + url);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // Art and prefabs are missing: each path gives a blank asset; a GameObject is a placeholder prefab.
        public static T Load<T>(string path) where T : Object
        {
            var key = typeof(T).FullName + ":" + path;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset)
            {
                return (T)asset;
            }
            if (typeof(T) == typeof(GameObject))
            {
                var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true);
                go.isPlaceholder = true;
                asset = go;
            }
            else
            {
                asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = path;
            }
            cache[key] = asset;
            return (T)asset;
        }

        /// <summary>
        /// This unloads nothing and leaves the cache as it is, whereas Unity frees unreferenced
        /// assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }

    // Kept in persistentDataPath/PlayerPrefs.txt, written on every change.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                var file = FilePath;
                if (file != loadedFrom)
                {
                    loadedFrom = file;
                    values.Clear();
                    if (File.Exists(file))
                    {
                        foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
                        {
                            var parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            var value = Unescape(parts[2]);
                            values[Unescape(parts[1])] = parts[0] == "int" ? int.Parse(value) : (object)value;
                        }
                    }
                }
                return values;
            }
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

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
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void Save()
        {
            var lines = Values.Select(kv =>
                (kv.Value is int ? "int" : "string") + "\t" + Escape(kv.Key) + "\t" + Escape(kv.Value.ToString()));
            File.WriteAllLines(FilePath, lines.ToArray(), new UTF8Encoding(false));
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The value is the lowercase hex SHA-1 of the machine name and user name, 40 characters
        /// long, whereas Unity reports a platform device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = SHA1.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return string.Concat(hash.Select(b => b.ToString("x2")));
                }
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920×1080, whereas Unity reports the real window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }
}
