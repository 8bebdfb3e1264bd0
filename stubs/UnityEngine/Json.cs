// Stand-in for UnityEngine.JsonUtility, with Unity's rules: public and [SerializeField] fields, no properties, enums as ints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null)
            {
                return "";
            }
            using MemoryStream ms = new MemoryStream();
            // Pretty output indents by two spaces, the Utf8JsonWriter default, where Unity's
            // JsonUtility indents by four.
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(w, obj, 0);
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            using JsonDocument doc = JsonDocument.Parse(json);
            // A JSON array or plain value at the root is read into T here, where Unity throws an
            // ArgumentException; Unity also throws for a UnityEngine.Object type, which gives null
            // here.
            return (T)ReadValue(doc.RootElement, typeof(T), null, 0);
        }

        // The serialized fields of a type, base classes first, as Unity's serializer picks them.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && Serializable(t.GetElementType());
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !IsList(e) && Serializable(e);
            }
            return !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true || t.IsValueType && t.Namespace == "UnityEngine");
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static object Create(Type t)
        {
            return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type t, int depth)
        {
            if (t == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (t.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (t == typeof(float))
            {
                w.WriteNumberValue((float)value);
            }
            else if (t == typeof(double))
            {
                w.WriteNumberValue((double)value);
            }
            else if (t == typeof(ulong))
            {
                w.WriteNumberValue((ulong)value);
            }
            else if (t.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", Object.Alive((Object)value) ? ((Object)value).m_InstanceId : 0);
                w.WriteEndObject();
            }
            else if (t.IsArray || IsList(t))
            {
                Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(w, item, e, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, value ?? Create(t), depth + 1);
            }
        }

        // Reads one value into the type of its field; what does not fit keeps the existing value, as in Unity.
        static object ReadValue(JsonElement e, Type t, object existing, int depth)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String when t == typeof(string):
                    return e.GetString();
                case JsonValueKind.String when t.IsEnum:
                    return Enum.TryParse(t, e.GetString(), out object parsed) ? parsed : existing;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return t == typeof(bool) ? e.GetBoolean() : existing;
                case JsonValueKind.Number when t.IsEnum:
                    return Enum.ToObject(t, (long)e.GetDouble());
                case JsonValueKind.Number when t == typeof(bool):
                    return e.GetDouble() != 0;
                case JsonValueKind.Number when t.IsPrimitive:
                    return t == typeof(float) || t == typeof(double) ? Convert.ChangeType(e.GetDouble(), t) : Convert.ChangeType((long)Math.Round(e.GetDouble()), t);
                case JsonValueKind.Array when t.IsArray || IsList(t):
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        items.Add(ReadValue(item, et, et.IsValueType ? Activator.CreateInstance(et) : null, depth));
                    }
                    if (IsList(t))
                    {
                        return items;
                    }
                    Array arr = Array.CreateInstance(et, items.Count);
                    items.CopyTo(arr, 0);
                    return arr;
                case JsonValueKind.Object when !typeof(Object).IsAssignableFrom(t) && !t.IsPrimitive && t != typeof(string) && depth <= MaxDepth:
                    object obj = existing ?? Create(t);
                    foreach (FieldInfo f in SerializedFields(t))
                    {
                        if (e.TryGetProperty(f.Name, out JsonElement v))
                        {
                            f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj), depth + 1));
                        }
                    }
                    return obj;
                case JsonValueKind.Null when t == typeof(string):
                    return "";
            }
            return existing;
        }
    }
}
