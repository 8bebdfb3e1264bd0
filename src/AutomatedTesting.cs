/*
 * Drives unattended play-throughs of the first world in the current scenario. It either steps
 * through every main level and its bonus levels in order, or replays a fixed queue of named
 * levels. Each step stores level numbers on LevelManager and starts the level in an auto-play
 * mode. The MenuManager LevelCompleted popup then calls back into OnOpenPopup, which chooses and
 * starts the next step, so progress is a chain of popup events rather than a loop.
 * CurrentLevelToTest and CurrentBonusLevel carry the position between steps, and both handlers are
 * detached when level selection returns after auto-play.
 */
using UnityEngine;
using MazeGame.Managers;
using MazeGame.Core;
using System.Collections.Generic;
using MazeGame.Util.Extensions;
using System;

/// <summary>
/// Plays levels automatically for testing and for showing off selected levels.
/// </summary>
public class AutomatedTesting : MonoBehaviour
{
	private WorldLevelDefinitionManager worldManager;
	/// <summary>
	/// Index of the next main level to start; once a main level has started it is one past that
	/// level's index, so the running parent is Levels[CurrentLevelToTest - 1].
	/// </summary>
	private int _currentLevelToTest;
	/// <summary>
	/// Zero-based index of the next bonus level of the current parent; it equals the parent's bonus
	/// count once every bonus level has been started.
	/// </summary>
	private int _currentBonusLevel;
	/// <summary>
	/// Set while the bonus levels of the parent just played are being worked through.
	/// </summary>
	private bool _playBonusTrack;
	private TestMode testMode;
	/// <summary>
	/// Queue of level names for trailer mode; the front entry is removed after it is started.
	/// </summary>
	private List<String> levelShowOff;

	#region Properties

	public int CurrentLevelToTest
	{
		get { return _currentLevelToTest; }
		set { _currentLevelToTest = value; }
	}
	public int CurrentBonusLevel
	{
		get { return _currentBonusLevel; }
		set { _currentBonusLevel = value; }
	}
	/// <summary>
	/// Values other than 1, 2 or 3, including the default 0, play in the three-star mode.
	/// </summary>
	public int NumberOfStarsToTest { get; set; }
	

	#endregion
	
	void Start()
	{
		worldManager = Manager<WorldLevelDefinitionManager>.Instance;
		testMode = TestMode.NONE;

	}

	#region AUTOTEST
	public void AutoTestAllLevels()
	{
		testMode = TestMode.AUTOTEST;
		_playBonusTrack = false;
		Manager<MenuManager>.Instance.OnOpenPopup += OnOpenPopup;
		Manager<MenuManager>.Instance.OnScreenChange += OnScreenChange;

		// Entering with CurrentBonusLevel above zero reads CurrentLevelToTest as a zero-based
		// parent index and CurrentBonusLevel as a one-based bonus number; for example 3 and 2 on a
		// parent with four bonus levels become 4 and 1, which starts Levels[3].BonusLevels[1].
		if (CurrentBonusLevel > 0)
		{
			WorldLevelDefinitionManager.LevelDefinitionData currentLevel = worldManager.CurrentScenario.WorldOrder[0].Levels[CurrentLevelToTest];
			// A requested bonus number larger than the parent's bonus count falls back to playing
			// main levels from CurrentLevelToTest.
			if (currentLevel.BonusLevels != null && currentLevel.BonusLevels.Count >= CurrentBonusLevel)
			{
				_playBonusTrack = true;
				CurrentLevelToTest++;
				CurrentBonusLevel--;
			}
			else
			{
				CurrentBonusLevel = 0;
			}
		}

		if (_playBonusTrack)
		{
			this.PlayNextBonusLevelToTest();
		}
		else
		{
			// An index past the last level means nothing is left to start, so testing ends without
			// playing.
			if (CurrentLevelToTest > worldManager.CurrentScenario.WorldOrder[0].Levels.Count - 1)
			{
				Dbug.Log("TESTING FINISHED.");
				testMode = TestMode.NONE;
				return;
			}
			
			this.PlayNextLevelToTest();
		}

	}

	private void OnScreenChange(ScreenInfo screen)
	{
		// A return to level selection after auto-play resets the play mode and detaches both
		// handlers, which ends the chain in either test mode.
		if (screen.Type == ScreenType.LevelSelection)
		{
			// AUTOTEST MODUS ?
			if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
			{
				if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode != ActiveLevel.LevelPlayMode.Normal)
				{
					Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode = ActiveLevel.LevelPlayMode.Normal;
					Manager<MenuManager>.Instance.OnOpenPopup -= OnOpenPopup;
					Manager<MenuManager>.Instance.OnScreenChange -= OnScreenChange;
				}
				
				//return to normal operation mode after finishing autoplay!
			}
		}
	}

	private void OnOpenPopup(PopUpType popupType)
	{
		// Completion popups drive the chain: for a parent at index 2 with two bonus levels,
		// successive completions start bonus 0, then bonus 1, then, with CurrentBonusLevel equal
		// to 2, close the track and start main level 3.
		if (popupType == PopUpType.LevelCompleted)
		{
			if (testMode == TestMode.AUTOTEST)
			{
				if (_playBonusTrack)
				{
					int trackSize = worldManager.CurrentScenario.WorldOrder[0].Levels[CurrentLevelToTest - 1].BonusLevels.Count;
					if (CurrentBonusLevel == trackSize)
					{
						Dbug.Log("BONUS TRACK ENDED...");
						_playBonusTrack = false;
						CurrentBonusLevel = 0;
					}
					else
					{
						//Nog meer Bonus Levels
						this.PlayNextBonusLevelToTest();
					}
				}
				// This is checked again instead of using else, so that a bonus track closed just
				// above moves straight on to the next main level.
				if (!_playBonusTrack)
				{
					if (CurrentLevelToTest > worldManager.CurrentScenario.WorldOrder[0].Levels.Count - 1)
					{
						Dbug.Log("TESTING FINISHED.");
					}
					else
					{
						//Volgende hoofd level
						this.PlayNextLevelToTest();
					}
				}
			}
			else if (testMode == TestMode.TRAILER)
			{
				AutoShowTrailerLevels(true);
			}
		}
	}

	private ActiveLevel.LevelPlayMode GetNumberOfStarsToPlay(int stars)
	{
		switch (stars)
		{
			case 1:
				return ActiveLevel.LevelPlayMode.AutoPlay1Star;

			case 2:
				return ActiveLevel.LevelPlayMode.AutoPlay2Stars;

			case 3:
				return ActiveLevel.LevelPlayMode.AutoPlay3Stars;
			default:
				return ActiveLevel.LevelPlayMode.AutoPlay3Stars;
		}
	}

	public void PlayNextLevelToTest()
	{
		WorldLevelDefinitionManager.WorldDefinition currentWorld = worldManager.CurrentScenario.WorldOrder[0];
		Dbug.Log("WORLD: " + currentWorld.Name);
		WorldLevelDefinitionManager.LevelDefinitionData currentLevel = currentWorld.Levels[CurrentLevelToTest];
		WorldLevelDefinitionManager.BonusDefinitionData bonusLevel = null;
		// Incremented before the level starts, so StartedLevelNr below gets the one-based level
		// number.
		CurrentLevelToTest++;
		
		
		//Start MET BONUSTRACK
		if (!_playBonusTrack && CurrentBonusLevel == 0)
		{
			if (currentLevel.BonusLevels != null && currentLevel.BonusLevels.Count > 0)
			{
				Dbug.Log("Play first node then Bonus track... BONUS TRACKS DETECTED");
				_playBonusTrack = true;
			}
		}
		
		

		
		Dbug.Log(string.Format("{1}: TEST NORMAL LEVEL: {0}",currentLevel.Name,CurrentLevelToTest));
		
		Manager<LevelManager>.Instance.StartedLevelNr = CurrentLevelToTest;
		Manager<LevelManager>.Instance.StartedBonusLevelNr = CurrentBonusLevel;
		// Always world 1, matching the WorldOrder[0] used for every lookup here.
		Manager<LevelManager>.Instance.CurrentWorldNr = 1;
		
		Manager<LevelManager>.Instance.StartLevel(GetNumberOfStarsToPlay(NumberOfStarsToTest), currentLevel, bonusLevel);
	}

	public void PlayNextBonusLevelToTest()
	{
		WorldLevelDefinitionManager.WorldDefinition currentWorld = worldManager.CurrentScenario.WorldOrder[0];
		Dbug.Log("WORLD: " + currentWorld.Name);
		// The parent is the main level started last, one below CurrentLevelToTest.
		WorldLevelDefinitionManager.LevelDefinitionData currentLevel = currentWorld.Levels[CurrentLevelToTest - 1];
		WorldLevelDefinitionManager.BonusDefinitionData bonusLevel = null;
		Dbug.Log(string.Format("{1}: TEST BONUS TRACK {2} BONUS LEVEL: {0}", currentLevel.BonusLevels[CurrentBonusLevel].Name, CurrentLevelToTest - 1, CurrentBonusLevel));
		bonusLevel = currentLevel.BonusLevels[CurrentBonusLevel];

		// After this increment, StartedBonusLevelNr below receives the one-based bonus number.
		CurrentBonusLevel++;
		Dbug.Log(string.Format("{1}: TEST BONUS LEVEL: {0}",bonusLevel.Name,CurrentBonusLevel - 1));

		Manager<LevelManager>.Instance.StartedLevelNr = CurrentLevelToTest;
		Manager<LevelManager>.Instance.StartedBonusLevelNr = CurrentBonusLevel;
		Manager<LevelManager>.Instance.CurrentWorldNr = 1;
		
		Manager<LevelManager>.Instance.StartLevel(GetNumberOfStarsToPlay(NumberOfStarsToTest), currentLevel, bonusLevel);
	}

	#endregion

	#region Trailer

	/// <summary>
	/// Called with false to build the queue and attach the handlers, and with true from each
	/// LevelCompleted popup to start the next queued level; an empty queue ends the trailer.
	/// </summary>
	private void AutoShowTrailerLevels(bool nextLevel = false)
	{
		if (nextLevel == false)
		{
			testMode = TestMode.TRAILER;
			levelShowOff = new List<string>();
			levelShowOff.Add("801-20");
			levelShowOff.Add("803-700");
			levelShowOff.Add("801-2800");
			levelShowOff.Add("802-24");
			levelShowOff.Add("800-56");
			Manager<MenuManager>.Instance.OnOpenPopup += OnOpenPopup;
			Manager<MenuManager>.Instance.OnScreenChange += OnScreenChange;
		}

		if (levelShowOff == null || levelShowOff.Count == 0)
		{
			return;
		}
		string currentLevelString = levelShowOff[0];
		Dbug.Log("TRAILER: LEVEL TO SHOW: " + currentLevelString);
		//Bepaal globale locatie van lvl
		WorldLevelDefinitionManager.WorldDefinition currentWorld = worldManager.CurrentScenario.WorldOrder[0];
		
		// The parent number is used one-based, as the Levels[CurrentLevelToTest - 1] lookup below
		// shows.
		CurrentLevelToTest = Manager<WorldLevelDefinitionManager>.Instance.GetParentLevelNumberOfLevelName(currentLevelString);
		CurrentBonusLevel = Manager<WorldLevelDefinitionManager>.Instance.GetBonusLevelNumberOfLevelName(currentLevelString);
		
		Dbug.Log("TRAILER Levelnummer: " + CurrentLevelToTest);
		Dbug.Log("TRAILER Bonus Levelnummer: " + CurrentBonusLevel);

		WorldLevelDefinitionManager.LevelDefinitionData currentLevel = currentWorld.Levels[CurrentLevelToTest - 1];
		WorldLevelDefinitionManager.BonusDefinitionData bonusLevel = null;
		// A bonus number above -1 is treated as one-based and turned into an index before lookup;
		// otherwise the main level itself is started.
		if (CurrentBonusLevel > -1)
		{
			CurrentBonusLevel--;
			bonusLevel = currentLevel.BonusLevels[CurrentBonusLevel];
		}
		NumberOfStarsToTest = 3;
		Manager<LevelManager>.Instance.StartedLevelNr = CurrentLevelToTest;
		Manager<LevelManager>.Instance.StartedBonusLevelNr = CurrentBonusLevel;
		Manager<LevelManager>.Instance.CurrentWorldNr = 1;
		Manager<LevelManager>.Instance.StartLevel(GetNumberOfStarsToPlay(NumberOfStarsToTest), currentLevel, bonusLevel);

		// Removed after StartLevel, so the next completion starts the following entry.
		levelShowOff.RemoveAt(0);
	}

	#endregion

	private enum TestMode
	{
		AUTOTEST,
		TRAILER,
		NONE
	}

}
