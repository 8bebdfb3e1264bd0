/*
 * A pacman key that bobs in place and, when PickUp is called, plays a sound and flies from its
 * game-world position to the pacman inventory slot on the in-game screen, then destroys itself.
 * The bobbing loop repeats until destruction; the pickup moves the key onto the UI camera and UI
 * layer, scales it to the screen height, and times the flight by distance in tiles.
 */
using DG.Tweening;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using UnityEngine;
using General.Extensions;

namespace MazeGame.Core {
	public class PacmanKeyMechanic : MonoBehaviour {
		/// <summary>
		/// Seconds of flight per tile of distance, used after the distance is clamped.
		/// </summary>
		private const float TWEEN_MOVE_SPEED = 0.08f;
		/// <summary>
		/// The key's scale during flight is this share of the screen height; at 1080 pixels it
		/// becomes about 76.7.
		/// </summary>
		private const float SCALE_MULTIPLIER = 0.071f;

		[SerializeField] private GameObject _trailObject;
		[SerializeField] private Transform _spriteTransform;
		[SerializeField] private Transform _shadowTransform;


		private Vector2 _positionToMoveTo;

		void Start() {
			// Integer Random.Range with bounds 0 and 2 gives 0 or 1, so the first bob starts at
			// once or after one second.
			ScaleSpriteAndShadow(Random.Range(0, 2));
		}

		public void PickUp() {
			Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGamePacmanKeyCollect, 1f);
			AnimatePacmanKey();
		}


		private void AnimatePacmanKey() {
			// Converts from the gameplay camera to the UI camera through screen space so the key
			// keeps its on-screen spot while moving into UI space; z is set to 0 so it sits in the
			// UI plane.
			var pos = Camera.main.WorldToScreenPoint(transform.position);
			var worldPos = GameObject.FindWithTag("UICAMERA").GetComponent<Camera>().ScreenToWorldPoint(pos);
			worldPos.z = 0;
			transform.position = worldPos;

			foreach (Transform child in transform) {
				child.gameObject.layer = LayerMask.NameToLayer(Layermasks.UI.ToString());
			}

			gameObject.layer = LayerMask.NameToLayer(Layermasks.UI.ToString());

			_trailObject.SetActive(true);
			// The scale tracks the screen height so the key looks the same size on the UI camera
			// at any resolution.
			transform.localScale = new Vector3(SCALE_MULTIPLIER * Screen.height, SCALE_MULTIPLIER * Screen.height, 0);
			_trailObject.GetComponent<TrailRenderer>().widthMultiplier = transform.localScale.x;

			// The target is the third child of the pacman inventory on the in-game screen.
			Vector2 posToMove =
				Manager<MenuManager>.Instance
					.GetScreen(ScreenType.InGame)
					.GetComponent<GameScreen>()
					.InventoryPacman
					.transform.GetChild(2).position;

			var distance = Vector2.Distance(transform.position, posToMove);
			var direction = posToMove - (Vector2) transform.position;
			// The distance in tiles is clamped to 4 to 50 and multiplied by 0.08, giving a flight
			// of 0.32 to 4 seconds; for example 10 tiles gives 0.8 seconds.
			float flightTime = Mathf.Clamp(Vector3.Distance(posToMove, transform.position) / Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize, 4, 50) * TWEEN_MOVE_SPEED;
			transform.DOBlendableMoveBy(new Vector3(direction.x, direction.y, 0), flightTime).SetEase(Ease.Linear);

			var screen = Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>();
			screen.PickUpPacmanCoinVisual();

			if (this.transform.position.x <= Screen.width / 2) {
				// The sideways swing runs for half the flight time out and half back, so it ends
				// with the straight move, and then the key is destroyed.
				transform.DOBlendableMoveBy(new Vector3(distance / 8, 0, 0), flightTime / 2).SetLoops(2, LoopType.Yoyo).OnComplete(() => Destroy(this.gameObject));
			}
			else {
				transform.DOBlendableMoveBy(new Vector3(-(distance / 8), 0, 0), flightTime / 2).SetLoops(2, LoopType.Yoyo).OnComplete(() => Destroy(this.gameObject));
			}
		}

		private void ScaleSpriteAndShadow(float delay) {
			// DOKill(true) completes running tweens before new ones start, so the punches do not
			// pile up.
			_shadowTransform.DOKill(true);
			_spriteTransform.DOKill(true);
			_spriteTransform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 3, 0, 0).SetEase(Ease.Linear).SetDelay(delay);
			_shadowTransform.DOPunchPosition(new Vector3(0, -0.05f, 0), 3, 0, 0).SetEase(Ease.Linear).SetDelay(delay);
			_shadowTransform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 3, 0, 0).SetDelay(delay).SetEase(Ease.Linear).OnComplete(() => ScaleSpriteAndShadow(0f));
		}

		void OnDestroy() {
			// Stops the bobbing tweens so their restart callback does not run after destruction.
			_shadowTransform.DOKill();
			_spriteTransform.DOKill();
		}
	}
}
