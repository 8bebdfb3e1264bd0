// Stands in for the Facebook SDK: a local user (Assets/Resources/FacebookUser.json) signs in; app events are printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        /// <summary>
        /// Only GET exists here, while the Facebook SDK's HttpMethod also has POST and DELETE.
        /// </summary>
        GET
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }

        public Result(object raw)
        {
            RawResult = JsonSerializer.Serialize(raw);
            ResultDictionary = MiniJSON.Json.Deserialize(RawResult) as IDictionary<string, object>;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            UserId = userId;
            // The token string is built from the user id here, while a real access token is issued
            // by Facebook.
            TokenString = "local-token-" + userId;
            Permissions = permissions.ToList();
        }
    }

    // The local account: {"id":"10001","name":"Local Player","friends":[{"id":"10002","name":"Ann"}]}
    internal class LocalUser
    {
        public const string UserFile = "Assets/Resources/FacebookUser.json";
        public string Id;
        public string Name;
        public List<KeyValuePair<string, string>> Friends = new List<KeyValuePair<string, string>>();

        public static LocalUser Load()
        {
            string path = Path.Combine(Directory.GetCurrentDirectory(), UserFile);
            if (!File.Exists(path))
            {
                return null;
            }
            var root = JsonNode.Parse(File.ReadAllText(path));
            var user = new LocalUser { Id = (string)root["id"], Name = (string)root["name"] };
            if (root["friends"] is JsonArray friends)
            {
                foreach (var f in friends)
                {
                    user.Friends.Add(new KeyValuePair<string, string>((string)f["id"], (string)f["name"]));
                }
            }
            return user;
        }
    }

    public static class FB
    {
        private static string SessionFile
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "facebook-session.txt"); }
        }

        static FB()
        {
            UnityEngine.Host.PlayerLoop.Resetting += () =>
            {
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
            };
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // Restores the login kept from an earlier run (session file: user id, then the granted permissions).
        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            var user = LocalUser.Load();
            if (user != null && File.Exists(SessionFile))
            {
                string[] lines = File.ReadAllLines(SessionFile);
                if (lines.Length > 0 && lines[0] == user.Id)
                {
                    AccessToken.CurrentAccessToken = new AccessToken(user.Id, lines.Skip(1));
                }
            }
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            // Only prints a line here, while the SDK reports the app activation to Facebook.
            Console.WriteLine("[Facebook] ActivateApp");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            var user = LocalUser.Load();
            Result result;
            if (user == null)
            {
                result = new Result(new Dictionary<string, object> { { "error", "no local Facebook user" } });
                result.Error = "No local Facebook user: " + LocalUser.UserFile + " is missing";
            }
            else
            {
                // Every requested permission is granted here, with no login dialog, while with the
                // SDK the user sees Facebook's login screen and can cancel or decline permissions.
                var token = new AccessToken(user.Id, permissions ?? new string[0]);
                AccessToken.CurrentAccessToken = token;
                Directory.CreateDirectory(Path.GetDirectoryName(SessionFile));
                File.WriteAllLines(SessionFile, new[] { user.Id }.Concat(token.Permissions));
                result = new Result(new Dictionary<string, object>
                {
                    { "user_id", user.Id }, { "access_token", token.TokenString }, { "permissions", string.Join(",", token.Permissions) }
                });
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            if (File.Exists(SessionFile))
            {
                File.Delete(SessionFile);
            }
        }

        // Answers "/me" and "/me/friends" for the logged-in local user, in the Graph API shape.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            // The method argument is ignored here and nothing is sent over the network, while the
            // SDK sends the request to the Graph API.
            string path = query.Split('?')[0].Trim('/');
            var user = IsLoggedIn ? LocalUser.Load() : null;
            Result result;
            if (user == null || user.Id != AccessToken.CurrentAccessToken.UserId)
            {
                result = Error("An active access token must be used to query information about the current user.");
            }
            else if (path == "me")
            {
                result = new Result(new Dictionary<string, object> { { "name", user.Name }, { "id", user.Id } });
            }
            else if (path == "me/friends")
            {
                var data = user.Friends.Select(f => new Dictionary<string, object> { { "name", f.Value }, { "id", f.Key } }).ToList();
                result = new Result(new Dictionary<string, object>
                {
                    { "data", data }, { "summary", new Dictionary<string, object> { { "total_count", data.Count } } }
                });
            }
            else
            {
                result = Error("Unsupported request: " + query);
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        private static Result Error(string message)
        {
            var result = new Result(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message } } } });
            result.Error = message;
            return result;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            var parts = new List<string> { "[Facebook] AppEvent", logEvent };
            if (valueToSum.HasValue)
            {
                parts.Add(valueToSum.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (parameters != null)
            {
                parts.AddRange(parameters.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            }
            // Only prints the event here, while the SDK sends app events to Facebook.
            Console.WriteLine(string.Join(" ", parts));
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // As MiniJSON: objects as Dictionary<string, object>, arrays as List<object>, whole numbers as long; null for bad JSON.
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (var doc = JsonDocument.Parse(json))
                {
                    return ToObject(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject())
                    {
                        dict[p.Name] = ToObject(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
