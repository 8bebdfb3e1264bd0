/*
 * Gives each MonoBehaviour type T one shared instance on first access to Instance, reusing the T
 * found in the scene or creating a persistent GameObject to host a new one.
 */
using UnityEngine;

namespace MazeGame.Managers
{
    public class Manager<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static object _lock = new object();

        public static T Instance
        {
            get
            {
                lock (_lock)
                {
                    // Unity's overloaded null check also treats a destroyed instance as null, so
                    // the lookup runs again after the cached object is destroyed.
                    if (_instance == null)
                    {
                        _instance = (T) FindObjectOfType(typeof(T));

                        // With more than one T in the scene, the error is logged and the object
                        // FindObjectOfType returned is used; nothing new is created.
                        if (FindObjectsOfType(typeof(T)).Length > 1)
                        {
                            Debug.LogError("[Manager] Instance '" + typeof(T) +
                                           "' is present in the scene, try to reopen the scene or delete an instance.");
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            // Reached only when no T exists in the scene; the new host survives
                            // scene loads, so later accesses keep returning it.
                            GameObject singleton = new GameObject();
                            _instance = singleton.AddComponent<T>();
                            singleton.name = "Manager " + typeof(T);
                            DontDestroyOnLoad(singleton);
                            Debug.Log("[Manager] Instance '" + typeof(T) + "' has been made.");
                        }
                    }

                    return _instance;
                }
            }
        }
    }
}
