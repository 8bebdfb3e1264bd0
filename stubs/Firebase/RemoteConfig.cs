// Stands in for Firebase Remote Config: a fetch reads the flat settings file Assets/Resources/RemoteConfig.json (or the file env MAZE_REMOTE_CONFIG names).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    /// <summary>
    /// Imitates Remote Config with a file read from the working directory. FetchAsync loads its
    /// top-level keys into a fetched set: strings as they are, other values as JSON text.
    /// ActivateFetched makes that set the active one, and GetValue reads only the active set. A
    /// player-loop reset clears both sets and the fetch info.
    /// </summary>
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public class ConfigInfo
    {
        public DateTime FetchTime { get; internal set; }
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Invalid;
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        private readonly string _value;

        internal ConfigValue(string value)
        {
            _value = value;
        }

        public string StringValue
        {
            get { return _value ?? ""; }
        }

        public long LongValue
        {
            get
            {
                long l;
                double d;
                if (long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                {
                    return l;
                }
                return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (long)d : 0;
            }
        }

        public double DoubleValue
        {
            get
            {
                double d;
                return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
        }

        public bool BooleanValue
        {
            get
            {
                switch (StringValue.ToLowerInvariant())
                {
                    case "1": case "true": case "t": case "yes": case "y": case "on":
                        return true;
                    default:
                        return false;
                }
            }
        }
    }

    public static class FirebaseRemoteConfig
    {
        public const string SettingsFile = "Assets/Resources/RemoteConfig.json";
        private static Dictionary<string, string> _fetched;
        private static Dictionary<string, string> _active = new Dictionary<string, string>();

        static FirebaseRemoteConfig()
        {
            UnityEngine.Host.PlayerLoop.Resetting += () =>
            {
                _fetched = null;
                _active = new Dictionary<string, string>();
                Info = new ConfigInfo();
            };
        }

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static IEnumerable<string> Keys
        {
            get { return new List<string>(_active.Keys); }
        }

        // The settings file is the server: present means a successful fetch of its values, missing means the fetch failed.
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // cacheExpiration is ignored, so every call reads the file again, with none of the
            // caching or throttling Firebase applies.
            string path = Path.Combine(Directory.GetCurrentDirectory(), Environment.GetEnvironmentVariable("MAZE_REMOTE_CONFIG") ?? SettingsFile);
            if (!File.Exists(path))
            {
                Info.LastFetchStatus = LastFetchStatus.Failure;
                Info.LastFetchFailureReason = FetchFailureReason.Error;
                return Task.FromException(new IOException("Remote config unreachable: " + SettingsFile + " is missing"));
            }
            var values = new Dictionary<string, string>();
            var root = JsonNode.Parse(File.ReadAllText(path)) as JsonObject;
            if (root != null)
            {
                foreach (var pair in root)
                {
                    values[pair.Key] = pair.Value == null ? "" : pair.Value.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)pair.Value : pair.Value.ToJsonString();
                }
            }
            _fetched = values;
            Info.LastFetchStatus = LastFetchStatus.Success;
            Info.FetchTime = DateTime.Now;
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (_fetched == null)
            {
                return false;
            }
            _active = _fetched;
            _fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            // There are no defaults here, so a key that is not active reads as an empty string, 0
            // or false.
            return new ConfigValue(_active.TryGetValue(key, out value) ? value : null);
        }
    }
}
