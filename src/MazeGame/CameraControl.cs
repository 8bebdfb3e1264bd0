/*
 * Drives an orthographic camera for a maze level that can be taller than the screen. It moves
 * between a level-fit size and a full-screen size, follows the player's Y position, and applies
 * pans and pinch zooms from input. InitializeForLevel must run before the follow, zoom and pan
 * methods, because it stores the player transform, the level size and the Y clamp range. Most zoom
 * and pan paths kill running tweens, set CurrentCameraState and recompute the clamp range for
 * their target size. After a change, UpdateCameraZoom raises OnCameraZoomChangeData with whether
 * the camera sits at its default zoom and position.
 */
using DG.Tweening;
using MazeGame.Managers;
using MazeGame.UI;
using UnityEngine;

namespace MazeGame
{
	public class CameraControl : MonoBehaviour
	{
		/// <summary>
		/// INTRO makes ToggleZoom do nothing. DEFAULT is the only state in which LateUpdate follows
		/// the player.
		/// </summary>
		public enum CameraState
		{
			DEFAULT = 0,
			INTRO = 1,
			PANNING = 2,
			ZOOMIN = 3,
			ZOOMOUT = 4,
			FULLSCREEN = 5
		}

		/// <summary>
		/// Handlers receive the result of IsCameraPositionDefaultPosition.
		/// </summary>
		public delegate void OnCameraZoomChange(bool value);

		/// <summary>
		/// _minY and _maxY clamp the camera's Y for the current target size. _offsetY is added to
		/// the player's Y so the player is centred in the area between the UI bars.
		/// </summary>
		private float _minY;

		private float _maxY;

		private float _offsetY;

		/// <summary>
		/// Fractions of the viewport height covered by the top and bottom UI, refreshed on every
		/// range calculation.
		/// </summary>
		private float _topUiPercentage;

		private float _bottomUiPercentage;

		/// <summary>
		/// Seconds of tween per world unit of change. A difference of 200 gives 0.5 s, and results
		/// are clamped to at most 1 s.
		/// </summary>
		private const float ZOOMTIMESPEED = 0.0025f;

		private const float PANCOOLDOWN = 2f;

		private const float SMOOTHFOLLOWSPEED = 0.05f;

		/// <summary>
		/// The snap threshold is 1% of the level size. A level size of 600 gives 6 units.
		/// </summary>
		private const float MAGNETIC_ORTHOGRAPHIC_SIZE_PERCENTAGE = 0.01f;

		private Transform _playerTransform;

		/// <summary>
		/// Zoomed-in size, set in InitializeForLevel. _orthographicSizeFullScreen is the zoomed-out
		/// size, set in CenterCameraBasedOnScreenSize.
		/// </summary>
		private float _orthographicSizeOfLevel;

		private float _orthographicSizeFullScreen;

		private Camera _camera;

		private float _magneticOrthographicSize;

		private float _defaultCamerasize;

		/// <summary>
		/// True while a tween moves or zooms toward the player, so listeners are told the default
		/// view is already reached.
		/// </summary>
		private bool _zoomingTowardsPlayer = false;

		public CameraState CurrentCameraState { get; set; }

		private void Awake()
		{
			_camera = GetComponent<Camera>();
			// Sets the full-screen size before Start records it as _defaultCamerasize.
			CenterCameraBasedOnScreenSize();
		}

		private void Start()
		{
			_defaultCamerasize = _camera.orthographicSize;
		}

		public void LateUpdate()
		{
			// Following is skipped when the whole level fits on screen, since there is nothing to
			// scroll.
			if (CurrentCameraState == CameraState.DEFAULT && _playerTransform != null && !Manager<LayoutManager>.Instance.LevelFitsInScreen)
			{
				FollowPlayer(withSmoothing: true);
			}
		}

		public void BtnToggleZoomFullScreen()
		{
			ToggleZoom();
		}

		public void ResetCamera()
		{
			_camera.orthographicSize = _defaultCamerasize;
		}

		public bool IsPlayerInScreen()
		{
			// The player must be a quarter tile inside the visible band to count as on screen.
			float margin = Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize / 4f;
			float bottomUiPercentage = Camera.main.ScreenToViewportPoint(new Vector3(0f, Manager<LayoutManager>.Instance.PlaygroundBounds.Bottom, 0f)).y;
			float topUiHeight = (1f - Camera.main.ScreenToViewportPoint(new Vector3(0f, Manager<LayoutManager>.Instance.PlaygroundBounds.Top)).y) * _camera.orthographicSize * 2f;
			float bottomUiHeight = bottomUiPercentage * _camera.orthographicSize * 2f;
			// Visible world band: the camera's Y plus or minus its half-height, trimmed by the UI
			// heights converted from viewport fractions to world units.
			Vector2 visibleRange = new Vector2(base.transform.position.y - _camera.orthographicSize + bottomUiHeight, base.transform.position.y + _camera.orthographicSize - topUiHeight);
			if (_playerTransform.position.y - margin < visibleRange.x)
			{
				return false;
			}
			if (_playerTransform.position.y + margin > visibleRange.y)
			{
				return false;
			}
			return true;
		}

		public void InitializeForLevel(Transform playerTransform, bool fullscreen, float tileSize)
		{
			CenterCameraBasedOnScreenSize();
			// Example: a 1920 px screen with a playground height of 1600 gives a ratio of 1.2, so
			// a MaximumZoom of 1000 yields a level size of 600.
			float screenToPlaygroundRatio = (float)Screen.height / Manager<LayoutManager>.Instance.Playgroundsize.Height;
			if (!fullscreen)
			{
				_orthographicSizeOfLevel = Manager<LayoutManager>.Instance.MaximumZoom / 2f * screenToPlaygroundRatio;
			}
			else
			{
				_orthographicSizeOfLevel = _orthographicSizeFullScreen;
			}
			_magneticOrthographicSize = _orthographicSizeOfLevel * MAGNETIC_ORTHOGRAPHIC_SIZE_PERCENTAGE;
			Vector3 bounds = CalculateMinMaxOffsetOfCameraPositionBasedOnOrthographicSize(_orthographicSizeOfLevel);
			_minY = bounds.x;
			_maxY = bounds.y;
			_offsetY = bounds.z;
			_playerTransform = playerTransform;
			// Starting target for the intro pan, using the same clamp and offset as FollowPlayer.
			float clampedY = Mathf.Clamp(_playerTransform.position.y + _offsetY, _minY, _maxY);
			InitialZoomSequence(clampedY);
		}

		private Vector3 CalculateMinMaxOffsetOfCameraPositionBasedOnOrthographicSize(float orthographicSize)
		{
			_bottomUiPercentage = Camera.main.ScreenToViewportPoint(new Vector3(0f, Manager<LayoutManager>.Instance.PlaygroundBounds.Bottom, 0f)).y;
			_topUiPercentage = 1f - Camera.main.ScreenToViewportPoint(new Vector3(0f, Manager<LayoutManager>.Instance.PlaygroundBounds.Top)).y;
			float levelBottom = Manager<LayoutManager>.Instance.LevelBounds.Bottom;
			float levelTop = Manager<LayoutManager>.Instance.LevelBounds.Bottom + Manager<LayoutManager>.Instance.LevelSize.Height;
			float topUiHeight = _topUiPercentage * 2f * orthographicSize;
			float bottomUiHeight = _bottomUiPercentage * orthographicSize * 2f;
			// Returns (minY, maxY, offset). Example: size 500, bottom UI 0.1 and top UI 0.2 give
			// UI heights of 100 and 200. That yields min = levelBottom + 400, max = levelTop − 300
			// and offset = 50.
			return new Vector3(levelBottom + orthographicSize - bottomUiHeight, levelTop - orthographicSize + topUiHeight, (topUiHeight - bottomUiHeight) / 2f);
		}

		private void CenterCameraBasedOnScreenSize()
		{
			// Makes one world unit equal one pixel: the size is half the screen height, using
			// integer division. A height of 1081 gives 540 + 0.5 = 540.5.
			float halfPixelOffset = ((Screen.height % 2 != 0) ? 0.5f : 0f);
			_orthographicSizeFullScreen = (float)(Screen.height / 2) + halfPixelOffset;
			base.transform.gameObject.GetComponent<Camera>().orthographicSize = _orthographicSizeFullScreen;
			base.transform.position = new Vector3(Screen.width / 2, (float)(Screen.height / 2) + halfPixelOffset, base.transform.position.z);
		}

		private void FollowPlayer(bool withSmoothing)
		{
			float targetY = Mathf.Clamp(_playerTransform.transform.position.y + _offsetY, _minY, _maxY);
			// Z is fixed at −400 here and in PanCamera.
			Vector3 targetPosition = new Vector3(base.transform.position.x, targetY, -400f);
			// Moves 5% of the remaining distance each frame, so the follow speed depends on the
			// frame rate.
			Vector3 smoothedPosition = Vector3.Lerp(base.transform.position, targetPosition, SMOOTHFOLLOWSPEED);
			if (withSmoothing)
			{
				base.transform.position = smoothedPosition;
			}
			else
			{
				base.transform.position = targetPosition;
			}
		}

		public void SnapOrthographicSizeToMinMaxSize()
		{
			// Below level size plus the threshold, the camera snaps in. Within the threshold of
			// full screen, it snaps out. If both hold, the zoom-out call kills the zoom-in tweens.
			if (_camera.orthographicSize - _magneticOrthographicSize < _orthographicSizeOfLevel)
			{
				LineairZoomInCamera(1f, zoomOnPosition: false);
			}
			if (_camera.orthographicSize + _magneticOrthographicSize > _orthographicSizeFullScreen)
			{
				LineairZoomOutCamera(zoomOnPosition: false);
			}
		}

		private void InitialZoomSequence(float clampedY)
		{
			Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxStartLevel);
			CurrentCameraState = CameraState.INTRO;
			Camera cam = GetComponent<Camera>();
			float orthographicSize = cam.orthographicSize;
			float sizeDifference = Mathf.Abs(_orthographicSizeOfLevel - orthographicSize);
			float zoomTime = Mathf.Clamp(sizeDifference * ZOOMTIMESPEED, 0f, 1f);
			// Pulses out 10% and back over 0.5 s each, then zooms linearly to the level size. A
			// size difference of 400 gives a zoomTime of 1 s.
			DOTween.Sequence().Append(cam.DOOrthoSize(orthographicSize * 1.1f, 0.5f)).Append(cam.DOOrthoSize(orthographicSize, 0.5f).OnComplete(delegate
			{
				if (!Manager<LayoutManager>.Instance.LevelFitsInScreen)
				{
					// The camera moves only when the level does not fit on screen. Otherwise it
					// stays centred.
					base.transform.DOMoveY(clampedY, zoomTime).SetEase(Ease.Linear);
				}
				cam.DOOrthoSize(_orthographicSizeOfLevel, zoomTime).SetEase(Ease.Linear).OnComplete(delegate
				{
					if (!Manager<LayoutManager>.Instance.LevelFitsInScreen)
					{
						Manager<MenuManager>.Instance.GetCurrentScreenInfo().Screen.GetComponent<GameScreen>().EnableZoomImage();
					}
					// Leaving INTRO here is what allows following and toggling to begin.
					CurrentCameraState = CameraState.DEFAULT;
				});
			}));
		}

		private void ToggleZoom()
		{
			UserDataManager.PlayerHasZoomed = 1;
			Debug.Log("Camerastate: " + CurrentCameraState);
			if (!Manager<LayoutManager>.Instance.LevelFitsInScreen && CurrentCameraState != CameraState.INTRO)
			{
				// Any zoomed-out or panned state zooms back in to the player. DEFAULT or an
				// in-progress zoom-in zooms out.
				if (CurrentCameraState == CameraState.ZOOMOUT || CurrentCameraState == CameraState.PANNING || CurrentCameraState == CameraState.FULLSCREEN)
				{
					LineairZoomInCamera(1f, zoomOnPosition: true);
				}
				else if (CurrentCameraState == CameraState.ZOOMIN || CurrentCameraState == CameraState.DEFAULT)
				{
					LineairZoomOutCamera(zoomOnPosition: true);
				}
			}
		}

		private void LineairZoomOutCamera(bool zoomOnPosition)
		{
			Debug.Log("line zoom out");
			base.transform.DOKill();
			_camera.DOKill();
			CurrentCameraState = CameraState.ZOOMOUT;
			Vector3 bounds = CalculateMinMaxOffsetOfCameraPositionBasedOnOrthographicSize(_orthographicSizeFullScreen);
			_minY = bounds.x;
			_maxY = bounds.y;
			_offsetY = bounds.z;
			float halfPixelOffset = ((Screen.height % 2 != 0) ? 0.5f : 0f);
			// Same centre as CenterCameraBasedOnScreenSize, so full screen shows the whole
			// screen-sized view.
			Vector3 centerPosition = new Vector3(Screen.width / 2, (float)(Screen.height / 2) + halfPixelOffset, base.transform.position.z);
			float zoomTime = Mathf.Clamp(Mathf.Abs(_camera.orthographicSize - _orthographicSizeFullScreen) * ZOOMTIMESPEED, 0f, 1f);
			if (zoomOnPosition)
			{
				base.transform.DOMoveY(centerPosition.y, zoomTime).SetEase(Ease.Linear);
			}
			// OnUpdate raises the change event on every tween step.
			_camera.DOOrthoSize(_orthographicSizeFullScreen, zoomTime).SetEase(Ease.Linear).OnUpdate(UpdateCameraZoom).OnComplete(delegate
			{
				Debug.Log("set full screen");
				CurrentCameraState = CameraState.FULLSCREEN;
			});
		}

		private void LineairZoomInCamera(float multiplier, bool zoomOnPosition)
		{
			base.transform.DOKill();
			_camera.DOKill();
			CurrentCameraState = CameraState.ZOOMIN;
			Vector3 bounds = CalculateMinMaxOffsetOfCameraPositionBasedOnOrthographicSize(_orthographicSizeOfLevel);
			_minY = bounds.x;
			_maxY = bounds.y;
			_offsetY = bounds.z;
			float targetY = Mathf.Clamp(_playerTransform.position.y + _offsetY, _minY, _maxY);
			float orthographicSize = _camera.orthographicSize;
			float sizeDifference = Mathf.Abs(_orthographicSizeOfLevel - orthographicSize);
			float distance = Mathf.Abs(targetY - base.transform.position.y);
			// Duration uses the larger of the size change and the move distance, so a long pan
			// still gets time when the size is already at the level size.
			float zoomTime = Mathf.Clamp(Mathf.Max(sizeDifference, distance) * ZOOMTIMESPEED * multiplier, 0f, 1f);
			if (zoomOnPosition)
			{
				base.transform.DOMoveY(targetY, zoomTime).SetEase(Ease.Linear);
			}
			// OnKill clears the flag if another method kills this tween before it completes.
			_zoomingTowardsPlayer = true;
			_camera.DOOrthoSize(_orthographicSizeOfLevel, zoomTime).SetEase(Ease.Linear).OnKill(delegate
			{
				_zoomingTowardsPlayer = false;
			}).OnUpdate(UpdateCameraZoom).OnComplete(delegate
			{
				CurrentCameraState = CameraState.DEFAULT;
				_zoomingTowardsPlayer = false;
			});
		}

		/// <summary>
		/// Zoomspeed between -1 and 1 -1 towards player. 1 to max zoom
		/// </summary>
		public void ManualZoom(float zoomSpeed, Vector2 position)
		{
			UserDataManager.PlayerHasZoomed = 1;
			// Positive zoomSpeed zooms out by a quarter of the size range times zoomSpeed. With
			// full 960, level 480 and speed 0.5, the size grows by 60, clamped to the range.
			if (zoomSpeed > 0f && _camera.orthographicSize < _orthographicSizeFullScreen)
			{
				base.transform.DOKill();
				_camera.DOKill();
				CurrentCameraState = CameraState.ZOOMOUT;
				float zoomDelta = (_orthographicSizeFullScreen - _orthographicSizeOfLevel) * zoomSpeed;
				float newSize = (_camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize + zoomDelta / 4f, _orthographicSizeOfLevel, _orthographicSizeFullScreen));
				Vector3 bounds = CalculateMinMaxOffsetOfCameraPositionBasedOnOrthographicSize(newSize);
				_minY = bounds.x;
				_maxY = bounds.y;
				_offsetY = bounds.z;
				// Only Y differs, so the camera shifts toward position.y by the fraction zoomSpeed
				// before clamping.
				Vector2 offset = new Vector2(base.transform.position.x, position.y) - (Vector2)base.transform.position;
				Vector3 targetPosition = base.transform.position + new Vector3(offset.x, offset.y, 0f) * zoomSpeed;
				float clampedY = Mathf.Clamp(targetPosition.y, bounds.x, bounds.y);
				base.transform.position = new Vector3(targetPosition.x, clampedY, targetPosition.z);
				_camera.orthographicSize = newSize;
			}
			else if (zoomSpeed < 0f && _camera.orthographicSize > _orthographicSizeOfLevel)
			{
				base.transform.DOKill();
				_camera.DOKill();
				CurrentCameraState = CameraState.ZOOMIN;
				// With negative zoomSpeed both factors are negative, so the product is positive
				// and the size shrinks.
				float zoomDelta = (_orthographicSizeOfLevel - _orthographicSizeFullScreen) * zoomSpeed;
				float newSize = (_camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize - zoomDelta / 4f, _orthographicSizeOfLevel, _orthographicSizeFullScreen));
				Vector3 bounds = CalculateMinMaxOffsetOfCameraPositionBasedOnOrthographicSize(newSize);
				_minY = bounds.x;
				_maxY = bounds.y;
				_offsetY = bounds.z;
				Vector2 offset = new Vector2(base.transform.position.x, position.y) - (Vector2)base.transform.position;
				// Subtracting with a negative speed also moves toward position.y. From 1000 toward
				// 1200 at −0.5, the camera lands at 1100.
				Vector3 targetPosition = base.transform.position - new Vector3(offset.x, offset.y, 0f) * zoomSpeed;
				float clampedY = Mathf.Clamp(targetPosition.y, bounds.x, bounds.y);
				base.transform.position = new Vector3(targetPosition.x, clampedY, targetPosition.z);
				_camera.orthographicSize = newSize;
			}
			// Fires even when neither branch ran, so listeners are refreshed on every call.
			UpdateCameraZoom();
		}

		public void ResetCameraState()
		{
			if (CurrentCameraState != CameraState.DEFAULT)
			{
				CurrentCameraState = CameraState.DEFAULT;
			}
		}

		public void PanCamera(float yDirection, float panSpeed)
		{
			base.transform.DOKill();
			_camera.DOKill();
			CurrentCameraState = CameraState.PANNING;
			Vector3 bounds = CalculateMinMaxOffsetOfCameraPositionBasedOnOrthographicSize(_camera.orthographicSize);
			// The range comes from the current size, but the stored _minY, _maxY and _offsetY are
			// left unchanged. The state stays PANNING until a reset or zoom.
			float y = Mathf.Clamp(base.transform.position.y - yDirection * panSpeed, bounds.x, bounds.y);
			base.transform.position = new Vector3(base.transform.position.x, y, -400f);
			UpdateCameraZoom();
		}

		public void MoveCameraToPlayer()
		{
			float y = Mathf.Clamp(_playerTransform.position.y, _minY, _maxY);
			_zoomingTowardsPlayer = true;
			// A 0.1 s move to the clamped player Y. Completion sets DEFAULT, so LateUpdate resumes
			// following.
			base.transform.DOMoveY(y, 0.1f).SetEase(Ease.Linear).OnKill(delegate
			{
				_zoomingTowardsPlayer = false;
			}).OnComplete(delegate
			{
				ResetCameraState();
				_zoomingTowardsPlayer = false;
			}).OnUpdate(UpdateCameraZoom);
		}

		public bool IsCameraPositionDefaultPosition()
		{
			// This target includes _offsetY, like FollowPlayer.
			float targetY = Mathf.Clamp(_playerTransform.position.y + _offsetY, _minY, _maxY);
			// A tween toward the player counts as default before it arrives.
			if (_zoomingTowardsPlayer)
			{
				return true;
			}
			// Both position and size must be within 0.05 units of their targets.
			if (Mathf.Abs(targetY - base.transform.position.y) < 0.05f && Mathf.Abs(_camera.orthographicSize - _orthographicSizeOfLevel) < 0.05f)
			{
				return true;
			}
			return false;
		}

		public void UpdateCameraZoom()
		{
			// Computes the result once for the log and again for the event.
			Debug.Log("Camera update: " + IsCameraPositionDefaultPosition().ToString());
			if (this.OnCameraZoomChangeData != null)
			{
				this.OnCameraZoomChangeData(IsCameraPositionDefaultPosition());
			}
		}

		public event OnCameraZoomChange OnCameraZoomChangeData;
	}
}
