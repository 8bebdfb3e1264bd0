// Stand-in for UnityEngine.SceneManagement: scenes are what the host registered; loading runs their build.
using System;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly Lifecycle.SceneData m_Data;

        internal Scene(Lifecycle.SceneData data)
        {
            m_Data = data;
        }

        public string name => m_Data?.Name;
        public int buildIndex => m_Data?.BuildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.Loaded;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects() => m_Data == null ? new GameObject[0] : Lifecycle.Roots(m_Data).ToArray();
    }

    public static class SceneManager
    {
        static readonly List<Lifecycle.SceneData> s_Loaded = new List<Lifecycle.SceneData>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, bool unload)> s_Pending = new List<(string, LoadSceneMode, AsyncOperation, bool)>();
        static Lifecycle.SceneData s_Active;

        // The scene that objects made at run time join (an untitled one until a scene is loaded).
        internal static Lifecycle.SceneData ActiveData()
        {
            if (s_Active == null)
            {
                s_Active = new Lifecycle.SceneData("", -1);
                s_Loaded.Add(s_Active);
            }
            return s_Active;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// Unity does not finish a LoadScene call at once; the load completes on the next frame.
        /// This stub runs the scene's build right away inside the call, and it syncs objects as
        /// soon as no build is still running.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Scenes.Builds.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (Lifecycle.SceneData s in s_Loaded)
                {
                    s.Loaded = false;
                }
                Lifecycle.DestroyScenes(s => s != Lifecycle.DontDestroyScene);
                s_Loaded.Clear();
                s_Active = null;
            }
            Lifecycle.SceneData scene = new Lifecycle.SceneData(sceneName, Scenes.Names.IndexOf(sceneName));
            s_Loaded.Add(scene);
            if (s_Active == null)
            {
                s_Active = scene;
            }
            Lifecycle.SceneData previous = Lifecycle.BuildingScene;
            Lifecycle.BuildingScene = scene;
            Lifecycle.SceneBuilds++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Lifecycle.SceneBuilds--;
                Lifecycle.BuildingScene = previous;
            }
            if (Lifecycle.SceneBuilds == 0)
            {
                Lifecycle.SyncAll();
            }
        }

        // Done on the next frame, as the player's loading finishes.
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Progress starts at 0.9 and stays there until RunPending finishes the operation. In
            // Unity, progress climbs from 0 and stops at 0.9 only while allowSceneActivation is
            // false.
            AsyncOperation op = new AsyncOperation { progress = 0.9f };
            s_Pending.Add((sceneName, mode, op, false));
            return op;
        }

        /// <summary>
        /// Unity refuses to unload the last loaded scene. This stub has no such check, so unloading
        /// the only scene leaves no active scene, and ActiveData later makes an untitled one.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (GetSceneByName(sceneName).m_Data == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            AsyncOperation op = new AsyncOperation { progress = 0.9f };
            s_Pending.Add((sceneName, LoadSceneMode.Single, op, true));
            return op;
        }

        public static Scene GetActiveScene() => new Scene(ActiveData());

        public static Scene GetSceneByName(string name)
        {
            foreach (Lifecycle.SceneData s in s_Loaded)
            {
                if (s.Name == name)
                {
                    return new Scene(s);
                }
            }
            return default;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.Loaded)
            {
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
            }
            s_Active = scene.m_Data;
            return true;
        }

        internal static void RunPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (!p.op.allowSceneActivation)
                {
                    continue;
                }
                s_Pending.Remove(p);
                if (p.unload)
                {
                    Unload(p.name);
                }
                else
                {
                    LoadScene(p.name, p.mode);
                }
                p.op.Finish();
            }
        }

        static void Unload(string name)
        {
            Lifecycle.SceneData scene = GetSceneByName(name).m_Data;
            if (scene == null)
            {
                return;
            }
            scene.Loaded = false;
            s_Loaded.Remove(scene);
            Lifecycle.DestroyScenes(s => s == scene);
            if (s_Active == scene)
            {
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
            }
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
        }
    }
}
