// Stands in for Firebase Realtime Database: one JSON tree kept in firebase-database.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Database
{
    /// <summary>
    /// Keeps the whole database as one JSON tree in a local file, not on a server: each reference
    /// holds a key path, each read parses the file again and walks that path, and each write
    /// parses, edits and rewrites the whole file, both under one lock.
    /// </summary>
    public class FirebaseDatabase
    {
        private static readonly object Gate = new object();

        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(new string[0]); }
        }

        private static string FilePath
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "firebase-database.json"); }
        }

        internal static JsonNode Read(IList<string> path)
        {
            lock (Gate)
            {
                JsonNode node = File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) : null;
                foreach (string key in path)
                {
                    node = (node as JsonObject)?[key];
                }
                return node?.DeepClone();
            }
        }

        // Writes value at path (null removes it), creating the objects on the way.
        internal static void Write(IList<string> path, JsonNode value)
        {
            lock (Gate)
            {
                JsonNode root = File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)) : null;
                if (path.Count == 0)
                {
                    root = value;
                }
                else
                {
                    if (!(root is JsonObject))
                    {
                        root = new JsonObject();
                    }
                    JsonObject parent = (JsonObject)root;
                    for (int i = 0; i < path.Count - 1; i++)
                    {
                        if (!(parent[path[i]] is JsonObject))
                        {
                            parent[path[i]] = new JsonObject();
                        }
                        parent = (JsonObject)parent[path[i]];
                    }
                    if (value == null)
                    {
                        parent.Remove(path[path.Count - 1]);
                    }
                    else
                    {
                        parent[path[path.Count - 1]] = value;
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, root == null ? "null" : root.ToJsonString());
            }
        }

        internal static string[] Split(string path)
        {
            return path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        }
    }

    public class DatabaseReference
    {
        private readonly string[] _path;

        internal DatabaseReference(string[] path)
        {
            _path = path;
        }

        /// <summary>
        /// No key is checked here, while Firebase rejects paths that hold '.', '#', '$', '[' or
        /// ']'.
        /// </summary>
        public DatabaseReference Child(string pathString)
        {
            var path = new List<string>(_path);
            path.AddRange(FirebaseDatabase.Split(pathString));
            return new DatabaseReference(path.ToArray());
        }

        /// <summary>
        /// The file is written before this returns and the task is already complete, where Firebase
        /// sends the value to its server and completes the task later.
        /// </summary>
        public Task SetRawJsonValueAsync(string jsonValue)
        {
            FirebaseDatabase.Write(_path, jsonValue == null ? null : JsonNode.Parse(jsonValue));
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Task.FromResult(new DataSnapshot(FirebaseDatabase.Read(_path)));
        }
    }

    public class DataSnapshot
    {
        private readonly JsonNode _node;

        internal DataSnapshot(JsonNode node)
        {
            _node = node;
        }

        public DataSnapshot Child(string path)
        {
            JsonNode node = _node;
            foreach (string key in FirebaseDatabase.Split(path))
            {
                node = (node as JsonObject)?[key];
            }
            return new DataSnapshot(node);
        }

        // As Firebase gives it: objects as dictionaries, arrays as lists, whole numbers as long, else double, string, bool; null when absent.
        public object Value
        {
            get { return ToValue(_node); }
        }

        private static object ToValue(JsonNode node)
        {
            if (node is JsonObject obj)
            {
                var dict = new Dictionary<string, object>();
                foreach (var pair in obj)
                {
                    dict[pair.Key] = ToValue(pair.Value);
                }
                return dict;
            }
            if (node is JsonArray array)
            {
                var list = new List<object>();
                foreach (var item in array)
                {
                    list.Add(ToValue(item));
                }
                return list;
            }
            if (node == null)
            {
                return null;
            }
            switch (node.GetValueKind())
            {
                case JsonValueKind.String:
                    return (string)node;
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    double d = (double)node;
                    return d == System.Math.Floor(d) && System.Math.Abs(d) < 9e18 ? (object)(long)d : d;
                default:
                    return null;
            }
        }
    }
}
