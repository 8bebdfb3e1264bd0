// Stand-in for UnityEngine's data side: Debug, Application, PlayerPrefs, Resources and TextAsset, on local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
        public static void LogException(Exception exception) => Console.WriteLine("Error: " + exception);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        internal static bool focused = true;
        // Set by the host (Device.Online): the device has no network.
        internal static bool offline;

        // MAZE_DATA_DIR points it elsewhere, so tests and runs don't share it.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("MAZE_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".mazegame");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string version => Environment.GetEnvironmentVariable("MAZE_APP_VERSION") ?? "1.0";
        public static string identifier => "com.mazegame.app";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability => offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isFocused => focused;
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        public static void Quit()
        {
            Lifecycle.Broadcast("OnApplicationQuit");
            Host.PlayerLoop.QuitRequested = true;
        }

        internal static void Reset()
        {
            focused = true;
            offline = false;
            targetFrameRate = -1;
        }
    }

    // Kept in PlayerPrefs.json under Application.persistentDataPath, written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            JsonElement v = p.Value.GetProperty("v");
                            switch (p.Value.GetProperty("t").GetString())
                            {
                                case "int": s_Values[p.Name] = v.GetInt32(); break;
                                case "float": s_Values[p.Name] = v.GetSingle(); break;
                                default: s_Values[p.Name] = v.GetString(); break;
                            }
                        }
                    }
                }
                return s_Values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            using MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in Values)
                {
                    w.WriteStartObject(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteString("t", "int"); w.WriteNumber("v", i); break;
                        case float f: w.WriteString("t", "float"); w.WriteNumber("v", f); break;
                        default: w.WriteString("t", "string"); w.WriteString("v", (string)kv.Value); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, ms.ToArray());
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        internal static void Reset() => s_Values = null;
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public byte[] bytes => m_Bytes;
        public string text => new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    // Text assets from Assets/Resources/<path>.<ext> under the working directory; GameObjects from the
    // prefabs the host registered; other asset types (art, sound) as blank placeholders.
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<(string, Type), Object> s_Placeholders = new Dictionary<(string, Type), Object>();

        static string Root => Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                GameObject go = Host.Prefabs.Get(path);
                if (go != null)
                {
                    return go;
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_TextExtensions)
                {
                    string file = Path.Combine(Root, path + ext);
                    if (File.Exists(file))
                    {
                        return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
                    }
                }
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Host.Prefabs.Get(path)?.GetComponent(type);
            }
            if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(TextAsset) || type.IsAbstract)
            {
                return null;
            }
            if (!s_Placeholders.TryGetValue((path, type), out Object placeholder))
            {
                placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = Path.GetFileName(path);
                s_Placeholders[(path, type)] = placeholder;
            }
            return placeholder;
        }

        // Every text asset in the folder (and below it) and the prefabs registered under it, by name.
        public static Object[] LoadAll(string path)
        {
            List<Object> all = new List<Object>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                    {
                        all.Add(new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
                    }
                }
            }
            List<string> prefabs = new List<string>(Host.Prefabs.Builds.Keys);
            prefabs.Sort(StringComparer.Ordinal);
            foreach (string p in prefabs)
            {
                if (p.StartsWith(path.TrimEnd('/') + "/", StringComparison.Ordinal))
                {
                    all.Add(Host.Prefabs.Get(p));
                }
            }
            return all.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(Array.FindAll(LoadAll(path), o => o is T), o => (T)o);

        internal static void Reset()
        {
            s_Placeholders.Clear();
            Host.Prefabs.Built.Clear();
        }
    }
}
