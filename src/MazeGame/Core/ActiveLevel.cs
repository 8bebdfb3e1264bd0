/*
 * Holds the state of the level being played and drives its intro animation. The constructor resets
 * counters, sets up the HUD battery and camera, hides the player and walls, then grows the floor
 * tiles; the last floor tween starts ScaleWalls, and the last wall tween tells LevelManager the
 * level is loaded and starts the player. After that, other code calls into this object for move
 * and time counting, pausing, projectile tracking and the coloured-key and pacman-key inventories.
 * Every gameplay mode change goes through CurrentGamePlayMode, which keeps the previous mode and
 * raises OnGamePlayingModeChange.
 */
using System.Collections.Generic;
using DG.Tweening;
using Firebase.Analytics;
using General;
using MazeGame.Managers;
using MazeGame.UI;
using MazeGame.Util;
using MazeGame.Util.Extensions;
using UnityEngine;
using General.Extensions;
using static MazeGame.Managers.MenuManager;
using Tags = General.Extensions.Tags;

namespace MazeGame.Core {
	public class ActiveLevel {
		private GameScreen _gameScreen;
		private CameraControl _cameraControl;
		private GamePlayMode _gamePlayMode;

		public LevelProperties Properties;
		public List<GameObject> CurrentMovingObjects;
		public List<ILinkedMechanicInterface> CurrentHighlightedObjects;
		public List<GameObject> MovingProjectiles = new List<GameObject>();

		public float LevelStartedAt { get; set; }
		public bool GameOver { get; set; }
		public List<KeyColor> CollectedKeys { get; set; }
		public int CollectedPacmanKeys { get; set; }
		public bool LevelIsFinished { get; set; }
		public Battery HudBattery { get; private set; }
		public int MovesUsed { get; private set; }
		public float TimeUsed { get; private set; }
		public float LevelPausedSince { get; set; }
		public float TotalTimeLevelPaused { get; set; }
		public int CurrentHintBadgeNr { get; set; }
		public string LevelName { get; set; }
		/// <summary>
		/// Region and both level numbers are looked up from LevelName on every read, so they change
		/// as soon as LevelName does.
		/// </summary>
		public int Region => Manager<WorldLevelDefinitionManager>.Instance.GetRegionOfLevel(this.LevelName);
		public int CurrentLevelNr => Manager<WorldLevelDefinitionManager>.Instance.GetParentLevelNumberOfLevelName(this.LevelName);
		public int CurrentBonusNr => Manager<WorldLevelDefinitionManager>.Instance.GetBonusLevelNumberOfLevelName(this.LevelName);

		public bool IsHintActive {
			get { return IsHintLevel(); }
		}

		public ResultLevelEnded LevelEndResult { get; set; }
		public LevelPlayMode CurrentPlayMode { get; set; }
		public InteractionType UserInteractionType { get; set; }

		/// <summary>
		/// Builds the label shown in level selection, for example parent level 5 with bonus 2 gives
		/// "5-2", and bonus 0 gives just "5".
		/// </summary>
		public string LevelNameLevelSelection {
			get {
				if(CurrentBonusNr > 0) {
					return $"{CurrentLevelNr.ToString()}-{CurrentBonusNr}";
				}
				return $"{CurrentLevelNr.ToString()}";
			}
		}

		/// <summary>
		/// Hint mode and all three AutoPlay modes count as hint levels; TestLevel, Bonus and Normal
		/// do not.
		/// </summary>
		private bool IsHintLevel() {
			switch (CurrentPlayMode) {
				case LevelPlayMode.Hint:
				case LevelPlayMode.AutoPlay1Star:
				case LevelPlayMode.AutoPlay2Stars:
				case LevelPlayMode.AutoPlay3Stars:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Indicates the gameplay mode on this level.
		/// </summary>
		public GamePlayMode CurrentGamePlayMode {
			get => _gamePlayMode;
			// The setter stores the old mode in PreviousGamePlayMode and raises the event on every
			// assignment, even when the new value equals the old one.
			set {
				PreviousGamePlayMode = _gamePlayMode;
				_gamePlayMode = value;
				OnGamePlayingModeChange?.Invoke(value);
			}
		}

		public GamePlayMode PreviousGamePlayMode { get; set; }

		/// <summary>
		/// PAUSED counts as playing here, so this is true for a level that is running or paused,
		/// and false while loading, stopped or in NONE.
		/// </summary>
		public bool IsUserPlaying => CurrentGamePlayMode == GamePlayMode.PAUSED || CurrentGamePlayMode == GamePlayMode.PLAYING;

		public delegate void MovesChanged(int currentMoves);

		public delegate void GamePlayingMode(GamePlayMode gamePlayMode);

		public event MovesChanged OnMovesChanged;
		public event GamePlayingMode OnGamePlayingModeChange;

		/// <summary>
		/// Mode is set to LOADING first; the event fires but can have no subscribers yet, and
		/// PreviousGamePlayMode becomes NONE, the enum default.
		/// </summary>
		public ActiveLevel(LevelProperties levelProperties) {
			CurrentGamePlayMode = GamePlayMode.LOADING;
			CurrentMovingObjects = new List<GameObject>();
			MovingProjectiles = new List<GameObject>();
			CurrentHighlightedObjects = new List<ILinkedMechanicInterface>();
			CollectedKeys = new List<KeyColor>();
			LevelStartedAt = -1f;
			Properties = levelProperties;
			LevelIsFinished = false;
			GameOver = false;
			_gameScreen = Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>();
			_gameScreen.UpdateKeys(CollectedKeys);
			HudBattery = levelProperties.HudBattery;
			// With MinMoves 0 the battery uses the level's own energy values; with any other value
			// it starts with the fixed 1000, 500 and 750.
			if(levelProperties.MinMoves == 0) {
				HudBattery.StartNewLevel(levelProperties.TotalEnergy, levelProperties.ThreeStarEnergy, levelProperties.TwoStarEnergy);
			}
			else {
				HudBattery.StartNewLevel(1000, 500, 750);
			}
			Manager<LevelManager>.Instance.DebugPanel.UpdateMoves(0);

			// Initialize camera
			_cameraControl = Camera.main.GetComponent<CameraControl>();
			_cameraControl.InitializeForLevel(levelProperties.Player.transform, levelProperties.IsForcedFullScreen, levelProperties.TileSize);

			// Initialize player
			levelProperties.Player.gameObject.SetActive(false);


			// Non-null tiles are gathered column by column, and that order sets how long each
			// tile's grow tween runs.
			List<GameObject> floorsList = new List<GameObject>();
			for (int x = levelProperties.Floors.GetLowerBound(0); x <= levelProperties.Floors.GetUpperBound(0); x++) {
				for (int y = levelProperties.Floors.GetLowerBound(1); y <= levelProperties.Floors.GetUpperBound(1); y++) {
					GameObject floorTile = levelProperties.Floors[x, y];
					if (floorTile != null) {
						floorsList.Add(floorTile);
					}
				}
			}

			// Spreads 0.6 seconds over the tiles; with 60 tiles each step is 0.01, so tile 0
			// appears at once and tile 59 takes 0.59 seconds. With no floor tiles the loop below
			// never runs, so ScaleWalls and LevelLoaded are never reached.
			float delayMultiplier = 0.6f / floorsList.Count;

			// Walls stay hidden until every floor tile has grown; ScaleWalls makes them active
			// again.
			foreach (GameObject wall in levelProperties.Walls) {
				wall.SetActive(false);
			}

			// The tile index sets the tween duration, not a delay, so all tiles start together and
			// later tiles finish later.
			for (int i = 0; i < floorsList.Count; i++) {
				if (i != floorsList.Count - 1) {
					Vector3 scale = floorsList[i].transform.localScale;
					floorsList[i].transform.localScale = new Vector3(0, 0, 0);
					floorsList[i].transform.DOScale(scale, i * delayMultiplier).SetEase(Ease.Linear);
				}
				else {
					Vector3 scale = floorsList[i].transform.localScale;
					floorsList[i].transform.localScale = new Vector3(0, 0, 0);
					// Only the last tile, which has the longest tween, triggers the wall
					// animation.
					floorsList[i].transform.DOScale(scale, i * delayMultiplier).SetEase(Ease.Linear).OnComplete(
						() => {
							ScaleWalls(levelProperties);
						});
				}
			}
		}

		private void ScaleWalls(LevelProperties levelProperties) {
			// Same scheme as the floors but over 0.5 seconds; each wall is activated and shrunk to
			// zero before its tween starts.
			float delayMultiplierWalls = .5f / levelProperties.Walls.Count;
			for (int i = 0; i < levelProperties.Walls.Count; i++) {
				levelProperties.Walls[i].SetActive(true);
				if (i != levelProperties.Walls.Count - 1) {
					Vector3 scale = levelProperties.Walls[i].transform.localScale;
					levelProperties.Walls[i].transform.localScale = new Vector3(0, 0, 0);
					levelProperties.Walls[i].transform.DOScale(scale, i * delayMultiplierWalls).SetEase(Ease.Linear);
				}
				else {
					Vector3 scale = levelProperties.Walls[i].transform.localScale;
					levelProperties.Walls[i].transform.localScale = new Vector3(0, 0, 0);
					// The last wall's tween is the longest, so its completion marks the end of
					// loading: LevelManager is told first, then the player is shown and started.
					levelProperties.Walls[i].transform.DOScale(scale, i * delayMultiplierWalls).SetEase(Ease.Linear).OnComplete(() => {
						Manager<LevelManager>.Instance.LevelLoaded();

						levelProperties.Player.gameObject.SetActive(true);
						levelProperties.Player.LevelStart();
					});
				}
			}
		}
		
		public void EndLevelAnimation() {
			Manager<LevelManager>.Instance.CompleteLevel();
		}

		/// <summary>
		/// Advances the level by one step.
		/// </summary>
		public void Step() {
			// Time is added only while PLAYING, so loading, paused and stopped time are left out
			// of TimeUsed.
			if (CurrentGamePlayMode == GamePlayMode.PLAYING) {
				TimeUsed += Time.deltaTime;
			}
		}

		/// <summary>
		/// Toggles the playing state of the game.
		/// </summary>
		public void TogglePauseGame() {
			// Does nothing in LOADING, STOPPED or NONE.
			if (CurrentGamePlayMode == GamePlayMode.PAUSED) {
				PauseTheGame(false);
			}
			else if (CurrentGamePlayMode == GamePlayMode.PLAYING) {
				PauseTheGame(true);
			}
		}

		/// <summary>
		/// Pause or resume the game.
		/// </summary>
		/// <param name="pause">When true, the game is paused</param>
		public void PauseTheGame(bool pause) {
			// Resuming adds the real time spent paused to TotalTimeLevelPaused;
			// realtimeSinceStartup is used because it keeps running while timeScale is 0.
			if (pause == false && CurrentGamePlayMode == GamePlayMode.PAUSED) {
				CurrentGamePlayMode = GamePlayMode.PLAYING;
				Time.timeScale = 1;
				TotalTimeLevelPaused += Time.realtimeSinceStartup - LevelPausedSince;
			}
			else if (pause && CurrentGamePlayMode == GamePlayMode.PLAYING) {
				CurrentGamePlayMode = GamePlayMode.PAUSED;
				// Setting timeScale to 0 freezes scaled time, so deltaTime-based code such as Step
				// stops advancing.
				Time.timeScale = 0;
				LevelPausedSince = Time.realtimeSinceStartup;
			}
		}

		/// <summary>
		/// Increases the moves used in the current game.
		/// </summary>
		/// <param name="value">The amount of moves to add.</param>
		public void IncreaseMovesUsed(int value) {
			MovesUsed += value;
			// Subscribers get the running total, not the amount just added.
			OnMovesChanged?.Invoke(MovesUsed);
		}

		public void AddMovingProjectile(GameObject newProjectile) {
			// At most 20 projectiles are tracked; when full, the oldest (index 0) is destroyed and
			// removed before the new one is added.
			if (MovingProjectiles.Count >= 20) {
				MovingProjectiles[0].GetComponent<ProjectileMechanic>().DestroyProjectile();
				MovingProjectiles.RemoveAt(0);
				MovingProjectiles.Add(newProjectile);
			} else
				MovingProjectiles.Add(newProjectile);
		}

		public void DestroyProjectile(GameObject projectileToDestroy) {
			MovingProjectiles.Remove(projectileToDestroy);
		}

		public bool CanOpenKeyDoor(DoorColor doorColor) {
			// DoorColor is converted to KeyColor by its numeric value, so the two enums must keep
			// matching values.
			KeyColor key = (KeyColor)doorColor;
			foreach (var collectedKey in CollectedKeys) {
				if (collectedKey == key) {
					return true;
				}
			}

			return false;
		}

		public bool CanOpenPacmanDoor(int keysNeeded) {
			// Succeeds when the collected count is at least the number needed, for example 3
			// collected opens a door that needs 3.
			if (keysNeeded <= CollectedPacmanKeys) {
				return true;
			}
			return false;
		}

		public void PickupKey(KeyNormalMechanic key) {
			// Keys of the same colour can be held more than once, since the list takes duplicates.
			CollectedKeys.Add(key.KeyColor);
			_gameScreen.UpdateKeys(CollectedKeys);
		}
		
		public void PickupPacmanKey(int value) {
			CollectedPacmanKeys += value;
		}

		public void OpenKeyDoor(DoorColor doorColor) {
			KeyColor keyToSearchFor = (KeyColor)doorColor;
			// None marks "no match found"; if the door colour converts to None itself, nothing is
			// removed.
			KeyColor key = KeyColor.None;
			foreach (var collectedKey in CollectedKeys) {
				if (collectedKey == keyToSearchFor) {
					key = collectedKey;
					break;
				}
			}
			if (key != KeyColor.None) {
				// Removes only one key of that colour, so a second copy of the same colour stays
				// in the inventory.
				CollectedKeys.Remove(key);
				_gameScreen.UpdateKeys(CollectedKeys);
			}
		}

		public void OpenPacmanDoor(int value) {
			// Subtracts without a check of its own; CanOpenPacmanDoor is the check that compares
			// against the count.
			CollectedPacmanKeys -= value;
		}

		public class LevelResult {
			public float LevelStartedAtTime;
			public float RemainingEnergy { get; set; }

			public float StartEnergy { get; set; }

			public float StarThresholdMin { get; set; }
			public float StarThresholdMax { get; set; }
		}

		public enum GamePlayMode {
			NONE,
			LOADING,
			PLAYING,
			PAUSED,
			STOPPED,
		}

		public enum LevelPlayMode {
			TestLevel,
			Bonus,
			Normal,
			Hint,
			AutoPlay3Stars,
			AutoPlay2Stars,
			AutoPlay1Star
		}
	}
}
