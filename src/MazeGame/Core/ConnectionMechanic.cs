/*
 * Keeps this object invisible at zero scale until LevelManager reports the level loaded, then
 * restores its original scale and unsubscribes; OnDestroy also unsubscribes in case loading never
 * finishes.
 */
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.Core {
	public class ConnectionMechanic : MonoBehaviour {
		private Vector3 startScale;

		void Start() {
			startScale = transform.localScale;
			transform.localScale = Vector3.zero;
			Manager<LevelManager>.Instance.OnLevelLoaded += LevelLoadingDone;
		}

		private void LevelLoadingDone() {
			transform.localScale = startScale;
			Manager<LevelManager>.Instance.OnLevelLoaded -= LevelLoadingDone;
		}

		void OnDestroy() {
			Manager<LevelManager>.Instance.OnLevelLoaded -= LevelLoadingDone;
		}
	}
}
