/*
 * A battery pickup that bobs in place until the player touches it, then adds energy to the HUD
 * battery and flies to the energy icon on screen before destroying itself. Initialize sets how
 * much energy it gives, Start begins an endless bobbing loop, and the trigger handler runs the
 * pickup once and starts the flight animation.
 */
using System.Collections;
using DG.Tweening;
using General;
using General.Util;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util.Extensions;
using UnityEngine;
using General.Extensions;

namespace MazeGame.Core {
	public class BatteryChargeMechanic : MonoBehaviour {
		[SerializeField] private Transform _spriteTransform;
		[SerializeField] private Transform _shadowTransform;

		private float _amount = 20f;

		public void Initialize(PickUpAmount amount, string id) {
			// Low, None and any other value all give 20; Mid gives 50 and High gives 100.
			switch (amount) {
				case PickUpAmount.Low:
					_amount = 20;
					break;
				case PickUpAmount.Mid:
					_amount = 50;
					break;
				case PickUpAmount.High:
					_amount = 100;
					break;
				case PickUpAmount.None:
					_amount = 20;
					break;
				default:
					_amount = 20;
					break;
			}
		}

		void Start() {
			FloatTowardsNewPoint(Random.Range(0, 1));
		}

		private void OnDestroy() {
			// Kills the bobbing and flight tweens so their callbacks do not run on a destroyed
			// object.
			_shadowTransform.DOKill();
			_spriteTransform.DOKill();
		}

		void OnTriggerEnter2D(Collider2D collider) {
			if (Utility.ParseEnum(collider.tag, Tags.None) == Tags.Player) {
				// Turning off the collider first stops a second trigger from counting the same
				// pickup twice.
				GetComponent<CircleCollider2D>().enabled = false;
				var popup = Manager<MenuManager>.Instance.GetCurrentPopUp();
				// The pickup sound plays only when no popup is open, but the energy is still
				// added.
				if (popup == null) {
					Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxGameBatteryPickup, 1f);
				}
				Manager<LevelManager>.Instance.CurrentActiveLevel.HudBattery.IncreaseEnergy(_amount, true, "Bat pickup", 0.1f);
				AnimateBattery();
			}
		}

		private void AnimateBattery() {
			foreach (Transform child in transform) {
				// Moving the battery and its children to the UI layer lets it be drawn over the
				// HUD during the flight.
				child.gameObject.layer = LayerMask.NameToLayer(Layermasks.UI.ToString());
			}


			gameObject.layer = LayerMask.NameToLayer(Layermasks.UI.ToString());
			// The third child holds the trail; its width follows the battery's x scale so the
			// trail matches the sprite size.
			transform.GetChild(2).gameObject.SetActive(true);
			transform.GetChild(2).GetComponent<TrailRenderer>().widthMultiplier = transform.localScale.x;
			
			Vector2 posToMove =
				Manager<MenuManager>.Instance
					.GetCurrentScreenInfo().Screen
					.GetComponent<GameScreen>()
					.TransformEnergyIcon
					.position;

			var distance = Vector2.Distance(transform.position, posToMove);
			var direction = posToMove - (Vector2) transform.position;

			// Blendable moves add together: this straight move toward the icon runs alongside the
			// sideways swing below.
			transform.DOBlendableMoveBy(new Vector3(direction.x, direction.y, 0), 0.49f).SetEase(Ease.Linear);

			if (transform.position.x <= Screen.width / 2) {
				// The sideways swing is an eighth of the distance, out and back over 0.25 seconds
				// twice, ending at 0.5 seconds just after the 0.49-second straight move, and then
				// the object is destroyed; for a distance of 8 the swing peaks at 1.
				transform.DOBlendableMoveBy(new Vector3(distance / 8, 0, 0), 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() => Destroy(this.gameObject));
			}
			else {
				transform.DOBlendableMoveBy(new Vector3(-(distance / 8), 0, 0), 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() => Destroy(this.gameObject));
			}
		}

		private IEnumerator WaitForExecute() {
			yield return null;
			Destroy(this.gameObject);
		}

		private void FloatTowardsNewPoint(float delay) {
			// DOKill(true) finishes any running tweens first, so each new punch starts from the
			// settled scale and position.
			_shadowTransform.DOKill(true);
			_spriteTransform.DOKill(true);
			_spriteTransform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 3, 0, 0).SetEase(Ease.Linear).SetDelay(delay);
			_shadowTransform.DOPunchPosition(new Vector3(0, -0.05f, 0), 3, 0, 0).SetEase(Ease.Linear).SetDelay(delay);
			// The completion callback restarts the loop with no delay, so the bobbing repeats
			// until the object is destroyed.
			_shadowTransform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 3, 0, 0).SetDelay(delay).SetEase(Ease.Linear).OnComplete(() => FloatTowardsNewPoint(0f));
		}
	}
}
