// Stand-in for Unity's native object bookkeeping: scenes' objects, the script messages (Awake ... OnDestroy), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal sealed class SceneData
        {
            public string Name;
            public int BuildIndex;
            public bool Loaded = true;

            public SceneData(string name, int buildIndex)
            {
                Name = name;
                BuildIndex = buildIndex;
            }
        }

        // Live scene objects and their components, in creation order (assets are not listed).
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<(Object obj, double time)> s_PendingDestroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static bool s_Dirty;

        internal static int SceneBuilds, AssetBuilds;
        internal static SceneData BuildingScene;
        internal static SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad", -1);

        static bool Quiet => SceneBuilds > 0;

        internal static void Created(GameObject go, bool rect)
        {
            bool asset = AssetBuilds > 0;
            Created(go, rect, asset, asset ? null : BuildingScene ?? SceneManagement.SceneManager.ActiveData());
        }

        internal static void Created(GameObject go, bool rect, bool asset, SceneData scene)
        {
            go.m_IsAsset = asset;
            go.m_Scene = asset ? null : scene;
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = go;
            go.m_Transform = t;
            go.m_Components.Add(t);
            if (!asset)
            {
                s_Objects.Add(go);
                s_Components.Add(t);
            }
        }

        internal static void Attach(GameObject go, Component c, bool sync = true)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (!go.m_IsAsset)
            {
                s_Components.Add(c);
            }
            if (sync)
            {
                Sync(c);
            }
        }

        internal static void ReplaceTransform(GameObject go, Transform t)
        {
            Transform old = go.m_Transform;
            t.m_GameObject = go;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = t;
            }
            t.m_Children.AddRange(old.m_Children);
            foreach (Transform c in t.m_Children)
            {
                c.m_Parent = t;
            }
            go.m_Components[0] = t;
            go.m_Transform = t;
            old.m_Destroyed = true;
            if (!go.m_IsAsset)
            {
                s_Components[s_Components.IndexOf(old)] = t;
            }
        }

        // Brings one component's Awake / OnEnable / OnDisable state in line with its object and flag.
        internal static void Sync(Component c)
        {
            GameObject go = c.m_GameObject;
            if (Quiet || go == null || go.m_IsAsset || c.m_Destroyed)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
                if (c.m_Destroyed)
                {
                    return;
                }
                active = go.activeInHierarchy;
            }
            bool want = active && c.m_Awoken && c.IsEnabled;
            if (want && !c.m_OnEnabled)
            {
                c.m_OnEnabled = true;
                Send(c, "OnEnable");
            }
            else if (!want && c.m_OnEnabled)
            {
                c.m_OnEnabled = false;
                Send(c, "OnDisable");
            }
            if (!active && c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (Quiet || go.m_IsAsset)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                Sync(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                SyncTree(child.m_GameObject);
            }
        }

        internal static void Reparented(Transform t)
        {
            GameObject go = t.m_GameObject;
            Transform p = t.m_Parent;
            if (p != null && (p.m_GameObject.m_Scene != go.m_Scene || p.m_GameObject.m_IsAsset != go.m_IsAsset))
            {
                MoveTree(go, p.m_GameObject.m_Scene, p.m_GameObject.m_IsAsset);
            }
            SyncTree(go);
        }

        static void MoveTree(GameObject go, SceneData scene, bool asset)
        {
            if (go.m_IsAsset && !asset)
            {
                s_Objects.Add(go);
                s_Components.AddRange(go.m_Components);
            }
            else if (!go.m_IsAsset && asset)
            {
                s_Dirty = true;
            }
            go.m_IsAsset = asset;
            go.m_Scene = scene;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                MoveTree(child.m_GameObject, scene, asset);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.m_IsAsset)
            {
                return;
            }
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            MoveTree(go, DontDestroyScene, false);
        }

        // Scene objects (loaded scenes and DontDestroyOnLoad), alive, in creation order.
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && !go.m_IsAsset && go.m_Scene != null && go.m_Scene.Loaded)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Component> FindComponents(Type type, bool first)
        {
            foreach (Component c in s_Components.ToArray())
            {
                GameObject go = c.m_GameObject;
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && !go.m_IsAsset && go.m_Scene != null && go.m_Scene.Loaded && go.activeInHierarchy)
                {
                    yield return c;
                    if (first)
                    {
                        yield break;
                    }
                }
            }
        }

        // After a scene build: Awake / OnEnable for what the build made (the other objects are already in line).
        internal static void SyncAll()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Transform.m_Parent == null && !go.m_Destroyed)
                {
                    SyncTree(go);
                }
            }
        }

        internal static List<GameObject> Roots(SceneData scene)
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in s_Objects)
            {
                if (go.m_Scene == scene && go.m_Transform.m_Parent == null && !go.m_Destroyed)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (s_Methods.TryGetValue((type, name, argCount), out MethodInfo m))
            {
                return m;
            }
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethodDefinition)
                    {
                        m = mi;
                        break;
                    }
                }
                if (m != null)
                {
                    break;
                }
            }
            s_Methods[(type, name, argCount)] = m;
            return m;
        }

        internal static bool HasMethod(Component c, string name) => FindMethod(c.GetType(), name, 0) != null;

        // Calls a message by reflection; an exception is logged as Unity logs it and the loop goes on.
        internal static void Send(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m == null)
            {
                return;
            }
            object result;
            try
            {
                result = m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
                return;
            }
            // Any message whose method returns an IEnumerator is started as a coroutine here,
            // Awake and Update included; Unity does this only for Start and some event messages,
            // and logs an error for an Awake or Update coroutine.
            if (result is IEnumerator routine && c is MonoBehaviour mb)
            {
                Coroutines.Start(mb, routine);
            }
        }

        internal static void Broadcast(string name, params object[] args)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!c.m_Destroyed && !c.m_GameObject.m_IsAsset && c.m_GameObject.activeInHierarchy)
                {
                    Send(c, name, args);
                }
            }
        }

        internal static void StartPhase()
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!c.m_Started && c.m_OnEnabled && !c.m_Destroyed)
                {
                    c.m_Started = true;
                    Send(c, "Start");
                }
            }
        }

        internal static void UpdatePhase(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Started && c.m_OnEnabled && !c.m_Destroyed)
                {
                    Send(c, message);
                }
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float t)
        {
            // Nothing here checks m_IsAsset, so an asset is queued and later destroyed like a
            // scene object; Unity refuses Destroy on an asset and logs an error instead.
            if (Object.Alive(obj))
            {
                s_PendingDestroys.Add((obj, Time.s_Time + Math.Max(0f, t)));
            }
        }

        internal static void DestroyPhase()
        {
            while (true)
            {
                int i = s_PendingDestroys.FindIndex(p => p.time <= Time.s_Time + 1e-6);
                if (i < 0)
                {
                    break;
                }
                Object obj = s_PendingDestroys[i].obj;
                s_PendingDestroys.RemoveAt(i);
                DestroyNow(obj);
            }
            if (s_Dirty)
            {
                Compact();
            }
        }

        static void Compact()
        {
            s_Objects.RemoveAll(go => go.m_Destroyed || go.m_IsAsset);
            s_Components.RemoveAll(c => c.m_Destroyed || c.m_GameObject.m_IsAsset);
            s_Dirty = false;
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        Disable(c);
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c.m_Awoken && !c.m_Destroyed)
                        {
                            Send(c, "OnDestroy");
                        }
                    }
                }
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                foreach (GameObject g in tree)
                {
                    g.m_Destroyed = true;
                    foreach (Component c in g.m_Components)
                    {
                        c.m_Destroyed = true;
                    }
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                // No RequireComponent check is made before removing the component here; Unity
                // refuses to remove a component that another component on the object requires, and
                // logs an error.
                Disable(c);
                if (c.m_Awoken)
                {
                    Send(c, "OnDestroy");
                }
                c.m_GameObject?.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
            s_Dirty = true;
        }

        static void Disable(Component c)
        {
            if (c.m_OnEnabled && !c.m_Destroyed)
            {
                c.m_OnEnabled = false;
                Send(c, "OnDisable");
            }
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Coroutines.CancelInvoke(mb, null);
            }
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.m_GameObject, tree);
            }
        }

        // Destroys every object of the given scenes at once (scene unload).
        internal static void DestroyScenes(Predicate<SceneData> which)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene != null && which(go.m_Scene))
                {
                    DestroyNow(go);
                }
            }
            Compact();
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            s_Objects.Clear();
            s_Components.Clear();
            s_PendingDestroys.Clear();
            s_Dirty = false;
            SceneBuilds = AssetBuilds = 0;
            BuildingScene = null;
            DontDestroyScene = new SceneData("DontDestroyOnLoad", -1);
        }
    }
}
