// Stand-in for Unity's Object.Instantiate: deep-clones a hierarchy and re-points references inside it at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Assembly s_Stubs = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.Alive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source == null)
            {
                // Anything other than a GameObject or Component gets a shallow memberwise copy in
                // this stub, so its list and class fields are shared with the original. Unity
                // copies such an object through its serializer, which gives the clone its own
                // copies of those values.
                Object copy = (Object)s_MemberwiseClone.Invoke(original, null);
                copy.m_InstanceId = Object.NextId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            bool asset = parent != null ? parent.m_GameObject.m_IsAsset : Lifecycle.AssetBuilds > 0;
            Lifecycle.SceneData scene = asset ? null : parent != null ? parent.m_GameObject.m_Scene : Lifecycle.BuildingScene ?? SceneManagement.SceneManager.ActiveData();
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CreateTree(source, map, asset, scene);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> kv in map)
            {
                if (kv.Key is Component c)
                {
                    CopyComponent(c, (Component)kv.Value, map);
                }
            }

            Transform t = root.m_Transform, st = source.m_Transform;
            if (position == null && parent == null)
            {
                t.m_LocalPosition = st.position;
                t.m_LocalRotation = st.rotation;
            }
            else if (position == null)
            {
                Vector3 wp = st.position;
                Quaternion wr = st.rotation;
                Link(t, parent);
                if (worldSpace)
                {
                    t.position = wp;
                    t.rotation = wr;
                }
            }
            else
            {
                Link(t, parent);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            Lifecycle.SyncTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static void Link(Transform t, Transform parent)
        {
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
        }

        static GameObject CreateTree(GameObject source, Dictionary<object, object> map, bool asset, Lifecycle.SceneData scene)
        {
            GameObject go = new GameObject(source.name, source.m_Transform is RectTransform, asset, scene);
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.m_Transform] = go.m_Transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Lifecycle.Attach(go, copy, false);
                map[c] = copy;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                if (!child.m_Destroyed)
                {
                    Link(CreateTree(child.m_GameObject, map, asset, scene).m_Transform, go.m_Transform);
                }
            }
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour))
                {
                    continue;
                }
                if (t == typeof(Behaviour))
                {
                    ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
                }
                else if (t == typeof(Transform))
                {
                    Transform a = (Transform)from, b = (Transform)to;
                    b.m_LocalPosition = a.m_LocalPosition;
                    b.m_LocalRotation = a.m_LocalRotation;
                    b.m_LocalScale = a.m_LocalScale;
                }
                else if (t == typeof(RectTransform))
                {
                    RectTransform a = (RectTransform)from, b = (RectTransform)to;
                    b.m_SizeDelta = a.m_SizeDelta;
                    b.m_AnchorMin = a.m_AnchorMin;
                    b.m_AnchorMax = a.m_AnchorMax;
                    b.m_Pivot = a.m_Pivot;
                }
                else
                {
                    CopyFields(t, from, to, map, 0);
                }
            }
        }

        // Stand-in types keep all their state but [NonSerialized] fields; game types follow Unity's serializer
        // (public or [SerializeField] fields of serializable types); the rest keeps the new object's initial value.
        static void CopyFields(Type t, object from, object to, Dictionary<object, object> map, int depth)
        {
            bool stub = t.Assembly == s_Stubs;
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsLiteral)
                {
                    continue;
                }
                if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType)))
                {
                    continue;
                }
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
            }
        }

        static bool Serializable(Type t)
        {
            // Every struct counts as serializable here, so its fields are copied into the clone.
            // Unity serializes only structs marked [Serializable] or its own built-in ones, and
            // leaves other struct fields at their initial value.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return Nested(t);
        }

        // Plain classes whose values are copied, not shared: [Serializable] ones and the stand-ins' own (UnityEvent...).
        static bool Nested(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(IEnumerable).IsAssignableFrom(t) && (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true || t.Assembly == s_Stubs);
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object clone) ? clone : o;
                case string _:
                case Delegate _:
                    return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    }
                    return arr;
            }
            Type t = value.GetType();
            if (t.IsValueType)
            {
                return value;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth));
                }
                return list;
            }
            if (t.IsGenericType && t.Namespace == "System.Collections.Generic" && value is IEnumerable)
            {
                return Activator.CreateInstance(t, value);
            }
            if (!Nested(t) || depth >= 10)
            {
                return value;
            }
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
            {
                CopyFields(b, value, copy, map, depth + 1);
            }
            return copy;
        }
    }
}
