/*
 * Gives each manager type one shared scene instance, cached separately for each T. The first read
 * of Instance searches the scene under a lock. If several copies are found it logs an error and
 * returns one of them; if none is found it creates a named GameObject carrying T.
 */
using UnityEngine;

namespace LevelEditor.Managers {

	//Inherited Singleton Pattern
	public class Manager<T>:MonoBehaviour where T:MonoBehaviour{
		private static T _instance;
		private static object _lock = new object ();

		public static T Instance {
			get {
				lock (_lock) {
					if (_instance == null) {

						_instance =(T) FindObjectOfType (typeof(T));

						if (FindObjectsOfType (typeof(T)).Length > 1) {
							Debug.LogError ("[Manager] Instance '" + typeof(T) +
								"' is present in the scene, try to reopen the scene or delete an instance.");
							return _instance;
						}

						if (_instance == null) {
							GameObject manager = new GameObject ();
							_instance = manager.AddComponent<T> ();
							manager.name = "Manager " + typeof(T);

							Debug.Log ("[Manager] Instance '" + typeof(T) +
								"' has been made with DontDestroyOnLoad.");
						}
					}

					return _instance;	
				}
			}
		}
	}
}
