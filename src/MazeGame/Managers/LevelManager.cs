/*
 * Runs one playable level at a time and keeps the player's level progress. Each start path builds
 * the level through the level builder, stores it in CurrentActiveLevel and hands it to the in-game
 * screen; Update then steps it every frame while the user plays. Complete, fail, skip and restart
 * all go through EndLevel, which destroys the level objects but leaves CurrentActiveLevel set, so
 * callers can still read its level number and name afterwards. Attempts, completions, chests,
 * skips and first starts live in UserDataManager collections, keyed by GetLevelKey strings, bare
 * level-number text or plain level numbers. Each accessor creates its collection first when it is
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using General.Util;
using MazeGame.Core;
using MazeGame.UI;
using MazeGame.Util;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using UnityEngine;
using Debug = UnityEngine.Debug;



namespace MazeGame.Managers
{
    /// <summary>
    /// Other code reaches this class through Manager&lt;LevelManager&gt;.Instance, as CompleteLevel
    /// itself does when it records a chest.
    /// </summary>
    public class LevelManager : Manager<LevelManager>
    {
        [SerializeField]
        private LevelBuilder _levelBuilder;
        /// <summary>
        /// Parent of the level view. PauseLevel hides it and ResumeLevel shows it again.
        /// </summary>
        public Transform LevelTransform;
        /// <summary>
        /// Shown after each start only when the app runs as beta, and hidden otherwise.
        /// </summary>
        public DebugGameplayPanel DebugPanel;
        /// <summary>
        /// Turned on by StartLevel and StartTutorialLevel and off by EndLevel. StartTestLevel
        /// leaves it as it is.
        /// </summary>
        public GameObject Background;


        /// <summary>
        /// Set by SetTestLevel and advanced by StartNextTestLevel. The text before its first '-'
        /// becomes the test world name.
        /// </summary>
        private string _testLevelName;

        /// <summary>
        /// Null until the first start. EndLevel keeps it after teardown, and only RestartTestLevel
        /// sets it back to null.
        /// </summary>
        public ActiveLevel CurrentActiveLevel { get; private set; }

        /// <summary>
        /// Chooses the world for level-data lookups, reward data and world-qualified level keys.
        /// </summary>
        public int CurrentWorldNr { get; set; }
        public string CurrentTestWorldName { get; private set; }
        /// <summary>
        /// The definition-based StartLevel always sets this to false. The name-based overload
        /// copies its fromRestart argument, which RestartLevel passes as true only for a skipped
        /// level replayed in Normal mode.
        /// </summary>
        public bool CurrentActiveLevelIsRestarted { get; private set; }
        public int StartedLevelNr { get; set; }
        public int StartedBonusLevelNr { get; set; }
        /// <summary>
        /// Set once in StartGame from the remote swipe setting.
        /// </summary>
        public bool UseSwipeOnlyMovement { get; private set; }

        #region EventHandlers

        /// <summary>
        /// EndLevel clears every subscriber, so a handler must subscribe again for each new level.
        /// It is raised by LevelLoaded.
        /// </summary>
        public event OnLevelLoadingDone OnLevelLoaded;

        public delegate void OnLevelLoadingDone();
        /// <summary>
        /// Raised inside EndLevel before the level is marked stopped and its objects are destroyed,
        /// so handlers still see a live level.
        /// </summary>
        public event OnLevelHasEnded OnLevelEnded;

        public delegate void OnLevelHasEnded();

        /// <summary>
        /// GoBackToLevelSelectionFromLevel raises this event before the button-info event.
        /// </summary>
        public event OnBackToLevelSelectionFromLevel OnReturnToLevelSelectionFromEndLevel;

        public delegate void OnBackToLevelSelectionFromLevel(int numberBonusLevel, int numberNormalLevel,
            bool levelWasRestarted);

        public event OnBackToLevelSelectionButtonInfo OnBackToLevelSelectionButtonInfoEvent;

        public delegate void OnBackToLevelSelectionButtonInfo();


        /// <summary>
        /// Awake subscribes AfterStartLevel. UserStartedPlayingLevel and StartTestLevel raise the
        /// event.
        /// </summary>
        public event OnLevelPlayingStarted OnLevelStarted;

        public delegate void OnLevelPlayingStarted();

        #endregion

        #region Unity methods

        /// <summary>
        /// Counts one session each time this component wakes. It sets DOTween capacity to 500
        /// tweeners and 50 sequences and hooks the start-time stamp to OnLevelStarted.
        /// </summary>
        private void Awake()
        {
            Manager<FacebookManager>.Instance.LoadLocalFacebookFriends();
            UserDataManager.SessionNr += 1;

            DOTween.SetTweensCapacity(500, 50);
            OnLevelStarted += AfterStartLevel;
        }

        /// <summary>
        /// The level advances one Step per frame only while a level exists and reports
        /// IsUserPlaying, so nothing moves between loading and UserStartedPlayingLevel.
        /// </summary>
        private void Update()
        {
            if (CurrentActiveLevel != null && CurrentActiveLevel.IsUserPlaying)
            {
                CurrentActiveLevel.Step();
            }
        }

        /// <summary>
        /// Losing focus pauses the level and regaining it unpauses it. While a pop-up is open the
        /// call is skipped, so the pause state the pop-up set is left unchanged.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            Debug.Log("OnApplicationPause LevelManager: " + focus);
            if (CurrentActiveLevel != null && Manager<MenuManager>.Instance.GetCurrentPopUp() == null)
            {
                CurrentActiveLevel.PauseTheGame(!focus);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A false argument does nothing. On true it needs a loaded level: it enables the player's
        /// collider, allows movement, switches the mode to PLAYING and raises OnLevelStarted, whose
        /// AfterStartLevel handler stamps the start time.
        /// </summary>
        public void UserStartedPlayingLevel(bool playing)
        {
            if (playing)
            {
                CurrentActiveLevel.Properties.Player.EnableCollider();
                CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
                CurrentActiveLevel.CurrentGamePlayMode = ActiveLevel.GamePlayMode.PLAYING;
                if (OnLevelStarted != null)
                {
                    OnLevelStarted();                    
                }
            }
        }
        private void AfterStartLevel()
        {
            // realtimeSinceStartup ignores Time.timeScale, so the stamp is real elapsed time.
            CurrentActiveLevel.LevelStartedAt = Time.realtimeSinceStartup;
        }

        public void SetWorld(int world)
        {
            CurrentWorldNr = world;
        }

        /// <summary>
        /// Works out the parent level number from the name and looks it up in CurrentWorldNr, so
        /// the name must belong to the current world.
        /// </summary>
        public WorldLevelDefinitionManager.LevelDefinitionData GetLevelData(string levelName)
        {
            return Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(CurrentWorldNr, Manager<WorldLevelDefinitionManager>.Instance.GetParentLevelNumberOfLevelName(levelName)
                );
        }

        /// <summary>
        /// Takes both the parent level number and the bonus number from the name, then looks them
        /// up in the current world.
        /// </summary>
        public WorldLevelDefinitionManager.BonusDefinitionData GetBonusLevelData(string levelName)
        {
            return Manager<WorldLevelDefinitionManager>.Instance.GetBonusDefinitionData(CurrentWorldNr,
                Manager<WorldLevelDefinitionManager>.Instance.GetParentLevelNumberOfLevelName(levelName),
                Manager<WorldLevelDefinitionManager>.Instance.GetBonusLevelNumberOfLevelName(levelName)
            );
        }

        public void SetTestWorld(string worldName)
        {
            CurrentTestWorldName = worldName;
        }

        public void SetTestLevel(string levelName)
        {
            _testLevelName = levelName;
        }

        /// <summary>
        /// When a bonus definition is given, its name and location take priority over the normal
        /// level. The attempt is counted under the bare level number text, such as "3", so level 3
        /// of every world shares one counter.
        /// </summary>
        public void StartLevel(ActiveLevel.LevelPlayMode levelPlayMode,
            WorldLevelDefinitionManager.LevelDefinitionData normalLevel,
            WorldLevelDefinitionManager.BonusDefinitionData bonusLevel = null)
        {
            Manager<AdvertisingManager>.Instance.EnableBannerIfWaitingForRightMoment();
            string levelName = bonusLevel == null ? normalLevel.Name : bonusLevel.Name;
            var levelLocationType = bonusLevel == null ? normalLevel.Location : bonusLevel.Location;
            CurrentActiveLevel = _levelBuilder.LoadLevel(levelName,
                levelLocationType == WorldLevelDefinitionManager.FileLocationType.External,
                Manager<WorldLevelDefinitionManager>.Instance.GetRegionOfLevel(levelName));
            CurrentActiveLevel.CurrentPlayMode = levelPlayMode;
            CurrentActiveLevel.LevelName = levelName;
            IncreaseAttempt(CurrentActiveLevel.CurrentLevelNr.ToString());
            CurrentActiveLevelIsRestarted = false;

            // In beta builds this overload skips all analytics and onboarding logging. The
            // name-based overload does not check this.
            if (!AppSettings.IsRunningAsBeta)
            {
                // The first-level onboarding step "F" is logged only for level 1, only when it is
                // not yet marked as started, and only once.
                if (CurrentActiveLevel.CurrentLevelNr == 1 && !GetLevelAlreadyStartedOnce(CurrentActiveLevel.CurrentLevelNr.ToString()))
                {
                    if (!UserDataManager.IsOnBoardingStepFinished("F"))
                    {
                        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OnBoard_FirstLevelStarted);
                        UserDataManager.OnBoardingAddStep("F");
                    }
                }
                // Starting normal level 4 for the first time reports level 3 as finally completed,
                // with level 3's attempt count, completion count and star amount.
                if (CurrentActiveLevel.CurrentLevelNr > 1 && CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
                {
                    if (!GetLevelAlreadyStartedOnce(CurrentActiveLevel.CurrentLevelNr.ToString()))
                    {
                        AnalyticsHandler.NormalLevelFinalLevelCompleted(CurrentActiveLevel.CurrentLevelNr - 1,
                            ReceiveAttemptAmount((CurrentActiveLevel.CurrentLevelNr - 1).ToString()),
                            ReceiveCompleteAmount((CurrentActiveLevel.CurrentLevelNr - 1).ToString()),
                            Manager<StarManager>.Instance.GetStarAmountLevel(CurrentActiveLevel.CurrentLevelNr - 1, CurrentActiveLevel.CurrentBonusNr)
                        );
                    }
                }

                // Every mode other than Normal, including Hint and Bonus, is reported as a
                // bonus-level start.
                if (CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
                {
                    AnalyticsHandler.NormalLevelStartedFirstTime(CurrentActiveLevel.CurrentLevelNr);
                }
                else
                {
                    AnalyticsHandler.BonusLevelStartedFirstTime(CurrentActiveLevel.CurrentLevelNr, CurrentActiveLevel.CurrentBonusNr);
                }
            }

            // The background is shown, then the in-game screen, and then the screen receives the
            // new level.
            Background.SetActive(true);
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.InGame);
            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>()
                .LoadNewLevel(CurrentActiveLevel);
            DebugPanel.gameObject.SetActive(AppSettings.IsRunningAsBeta);
        }

        /// <summary>
        /// Location always comes from the parent level's definition found through
        /// GetLevelData(levelName), even for a bonus level name.
        /// </summary>
        public void StartLevel(ActiveLevel.LevelPlayMode levelPlayMode, bool fromRestart, string levelName,
            bool bonusLevel = false)
        {
            Manager<AdvertisingManager>.Instance.EnableBannerIfWaitingForRightMoment();
            var level = GetLevelData(levelName);
            CurrentActiveLevel = _levelBuilder.LoadLevel(levelName,
                level.Location == WorldLevelDefinitionManager.FileLocationType.External,
                Manager<WorldLevelDefinitionManager>.Instance.GetRegionOfLevel(levelName));
            CurrentActiveLevel.CurrentPlayMode = levelPlayMode;
            CurrentActiveLevel.LevelName = levelName;

            // Hint mode logs that a hint was used before the attempt is counted.
            if (levelPlayMode == ActiveLevel.LevelPlayMode.Hint)
            {
                GetLevelKey(CurrentActiveLevel.CurrentLevelNr, CurrentActiveLevel.CurrentBonusNr, false);

                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.HintUsed);

            }

            IncreaseAttempt(CurrentActiveLevel.CurrentLevelNr.ToString());
            CurrentActiveLevelIsRestarted = fromRestart;

            // Unlike the other overload, this step has no level-1 or beta check, so the first
            // level started through this path logs onboarding step "F".
            if (!UserDataManager.IsOnBoardingStepFinished("F"))
            {
                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OnBoard_FirstLevelStarted);
                UserDataManager.OnBoardingAddStep("F");
            }

            // Uses the same previous-level report as the other overload: starting level 4 for the
            // first time reports level 3's counters and stars.
            if (CurrentActiveLevel.CurrentLevelNr > 1 && CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
            {
                if (!GetLevelAlreadyStartedOnce(CurrentActiveLevel.CurrentLevelNr.ToString()))
                {
                    AnalyticsHandler.NormalLevelFinalLevelCompleted(CurrentActiveLevel.CurrentLevelNr - 1,
                        ReceiveAttemptAmount((CurrentActiveLevel.CurrentLevelNr - 1).ToString()),
                        ReceiveCompleteAmount((CurrentActiveLevel.CurrentLevelNr - 1).ToString()),
                        Manager<StarManager>.Instance.GetStarAmountLevel(CurrentActiveLevel.CurrentLevelNr - 1, CurrentActiveLevel.CurrentBonusNr)
                    );
                }
            }

            if (CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
            {
                AnalyticsHandler.NormalLevelStartedFirstTime(CurrentActiveLevel.CurrentLevelNr);
            }
            else
            {
                AnalyticsHandler.BonusLevelStartedFirstTime(CurrentActiveLevel.CurrentLevelNr, CurrentActiveLevel.CurrentBonusNr);
            }

            Background.SetActive(true);
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.InGame);
            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>()
                .LoadNewLevel(CurrentActiveLevel);
            DebugPanel.gameObject.SetActive(AppSettings.IsRunningAsBeta);
        }

       

        /// <summary>
        /// Restarts the current level as what it is: a bonus number above 0 restarts it in Bonus
        /// mode, any other level in Normal mode.
        /// </summary>
        public void RestartLevel(ResultLevelEnded result)
        {
            RestartLevel(result, CurrentActiveLevel.CurrentBonusNr > 0 ? ActiveLevel.LevelPlayMode.Bonus : ActiveLevel.LevelPlayMode.Normal);
        }

        /// <summary>
        /// Forces Normal mode, unpauses and ends the level. Because EndLevel keeps
        /// CurrentActiveLevel, its number and name are still readable for the new start.
        /// </summary>
        public void RestartLevel(ResultLevelEnded result, ActiveLevel.LevelPlayMode levelPlayMode)
        {
            
            CurrentActiveLevel.CurrentPlayMode = ActiveLevel.LevelPlayMode.Normal;
            CurrentActiveLevel.PauseTheGame(false);
            EndLevel(result);

            // A skipped level replayed in Normal mode restarts with fromRestart true. Every other
            // case restarts with fromRestart false and bonusLevel true. For example, restarting
            // skipped level 7 in Normal mode sets CurrentActiveLevelIsRestarted to true.
            if (GetSkippedLevel(CurrentActiveLevel.CurrentLevelNr) && levelPlayMode == ActiveLevel.LevelPlayMode.Normal)
                StartLevel(levelPlayMode, true, CurrentActiveLevel.LevelName);
            else
                StartLevel(levelPlayMode, false, CurrentActiveLevel.LevelName, true);

        }

        /// <summary>
        /// SetTestLevel must run first. For a level named "2-5", the test world becomes "2". This
        /// path counts no attempt, logs no analytics, and raises OnLevelStarted itself, so the
        /// start time is stamped at once.
        /// </summary>
        public void StartTestLevel()
        {
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.InGame);

            SetTestWorld(_testLevelName.Split('-')[0]);
            CurrentActiveLevel = _levelBuilder.LoadTestLevel(_testLevelName);

            CurrentActiveLevel.LevelName = _testLevelName;
            CurrentActiveLevel.CurrentPlayMode = ActiveLevel.LevelPlayMode.TestLevel;

            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>()
                .LoadNewLevel(CurrentActiveLevel);
            DebugPanel.gameObject.SetActive(AppSettings.IsRunningAsBeta);
            if (OnLevelStarted != null)
            {
                OnLevelStarted();                
            }
        }

        /// <summary>
        /// The tutorial index is logged 1-based. This path kills all tweens and destroys existing
        /// level objects before loading, rather than relying on an earlier EndLevel.
        /// </summary>
        public void StartTutorialLevel(string levelName)
        {
            AnalyticsHandler.LogTutorialLevelEvent(AnalyticsHandler.TutorialLevelLogType.TutorialLevelStarted,
                UserDataManager.CurrentTutorialIndex + 1);
            Manager<AdvertisingManager>.Instance.EnableBannerIfWaitingForRightMoment();
            DOTween.KillAll();
            _levelBuilder.DestroyAllLevelGameObjects();
            CurrentActiveLevel = _levelBuilder.LoadLevel(levelName, false, -1, true);
            CurrentActiveLevel.LevelName = levelName;
            CurrentActiveLevel.CurrentPlayMode = ActiveLevel.LevelPlayMode.Normal;

            Background.SetActive(true);
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.InGame);
            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>()
                .LoadNewLevel(CurrentActiveLevel);
            DebugPanel.gameObject.SetActive(AppSettings.IsRunningAsBeta);
        }

        /// <summary>
        /// Loads every resource name under TestLevels/&lt;test world&gt;, orders the names with
        /// Utility.CustomSort and starts the one after the current name.
        /// </summary>
        public void StartNextTestLevel()
        {
            var allTestLevels = Resources.LoadAll($"TestLevels/{CurrentTestWorldName}").ToList()
                .Select(s => s.name)
                .ToList();
            allTestLevels = Utility.CustomSort(allTestLevels).ToList();

            // With names [a, b, c], a current name of b starts c. A current name of c fails the
            // first test at index 2 and shows test-level selection. An unknown name reaches the
            // last index and shows selection too. An empty list does nothing.
            for (var i = 0; i < allTestLevels.Count(); i++)
            {
                if (allTestLevels[i] == _testLevelName && i + 1 < allTestLevels.Count())
                {
                    _testLevelName = allTestLevels[i + 1];
                    StartTestLevel();
                    return;
                }
                else if (i + 1 == allTestLevels.Count())
                {
                    Manager<MenuManager>.Instance.ShowScreen(ScreenType.TestLevelSelection);
                }
            }
        }

        /// <summary>
        /// Destroys the current test level and clears it, then starts the same _testLevelName
        /// again.
        /// </summary>
        public void RestartTestLevel()
        {
            if (CurrentActiveLevel != null)
            {
                _levelBuilder.DestroyAllLevelGameObjects();
                CurrentActiveLevel = null;
            }

            StartTestLevel();
        }

        /// <summary>
        /// TogglePauseAll flips the paused state of every tween, so the GamePaused guard keeps
        /// pauses and resumes paired. A second pause does not unpause the tweens. The level view is
        /// hidden even when there is no level.
        /// </summary>
        public void PauseLevel()
        {
            if (CurrentActiveLevel != null
                && CurrentActiveLevel.Properties.Player != null
                && CurrentActiveLevel.Properties.Player.GamePaused == false)
            {
                CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = true;
                CurrentActiveLevel.Properties.Player.GamePaused = true;
                DOTween.TogglePauseAll();
            }

            LevelTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the level view first, then undoes PauseLevel only when the player is actually
        /// paused.
        /// </summary>
        public void ResumeLevel()
        {
            LevelTransform.gameObject.SetActive(true);
            if (CurrentActiveLevel != null
                && CurrentActiveLevel.Properties.Player != null
                && CurrentActiveLevel.Properties.Player.GamePaused)
            {
                CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
                CurrentActiveLevel.Properties.Player.GamePaused = false;
                DOTween.TogglePauseAll();
            }
        }

        /// <summary>
        /// Opens the Revive pop-up; this method does not end the level.
        /// </summary>
        public void PlayerNoMoreEnergy()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Revive, true);
        }

        /// <summary>
        /// Kills all tweens and logs the failure, then ends the level with Failed before showing
        /// the failed screen.
        /// </summary>
        public void FailLevel()
        {
            DOTween.KillAll();
            GetLevelKey(CurrentActiveLevel.CurrentLevelNr, CurrentActiveLevel.CurrentBonusNr, false);
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.LevelFailed);
            EndLevel(ResultLevelEnded.Failed);
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelFailed);
        }

        /// <summary>
        /// Used instead of rewards and screens while the first-time tutorial sequence is still
        /// running.
        /// </summary>
        private void CompleteTutorialLevel()
        {
            
            Manager<TutorialManager>.Instance.GoNextFirstTimeTutorialState();
        }

        /// <summary>
        /// Hint mode returns at once, so it counts no completion and shows no screen. Other modes
        /// count the completion under the bare level number text before any tutorial check.
        /// </summary>
        public void CompleteLevel()
        {
            if (CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Hint)
                return;

            Debug.Log("UserSwipType: " + CurrentActiveLevel.UserInteractionType);


            // The swipe type is logged for the first tutorial level (index 0) and for levels 1 and
            // 5.
            if ((CurrentActiveLevel.Properties.IsTutorial && UserDataManager.CurrentTutorialIndex == 0) || (CurrentActiveLevel.CurrentLevelNr == 1 || CurrentActiveLevel.CurrentLevelNr == 5))
                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.UserSwipeType, "UserSwipeType", CurrentActiveLevel.UserInteractionType.ToString());

            DOTween.KillAll();
            IncreaseCompleteLevelAmount(CurrentActiveLevel.CurrentLevelNr.ToString());


            // While the tutorial sequence is unfinished, the method only advances the tutorial. It
            // returns before EndLevel, leaving teardown to the tutorial flow.
            if (!Manager<TutorialManager>.Instance.IsFirstTimeTutorialSequenceCompleted())
            {
                CompleteTutorialLevel();
                return;
            }

            // The extra coins are granted, then animated with at most 20 icons while the full
            // amount is shown. For example, 35 coins give 20 icons labelled 35. The amount is then
            // set to 0 so it is not granted again. The centre point uses integer division.
            if (EconomyManager.Instance.GetExtraCoinsEndOfLevel > 0)
            {
                Manager<EconomyManager>.Instance.IncreaseRoboCoins(Manager<EconomyManager>.Instance.GetExtraCoinsEndOfLevel, "Notification", "BonusForLevelCompleted");
                int displayCoins = Manager<EconomyManager>.Instance.GetExtraCoinsEndOfLevel;
                UiAnimations.instance.AnimateReceiveItemVertical(
                    new Vector2(Screen.width / 2, Screen.height / 2), Mathf.Clamp(displayCoins, 0, 20), UiAnimations.RewardItem.Coins,
                    displayCoins, true);
                Manager<EconomyManager>.Instance.GetExtraCoinsEndOfLevel = 0;
            }
            // The values on the completion screen are prepared before the code decides whether the
            // reward screen or the completion screen is shown.
            Manager<MenuManager>.Instance.GetScreen(ScreenType.LevelCompleted).GetComponent<LevelCompletedScreen>()
                .SetCorrectValues();

            // Normal mode may raise the unlocked level, and Bonus mode records the bonus key.
            // Other modes, such as TestLevel, change neither.
            if (CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
            {
                UpdateIfNeededLastUnlockedWorldLevel();
            }
            else if (CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
            {
                BonusLevelCleared();
            }

            // Stays null for modes other than Normal and Bonus, which always end on the plain
            // completion screen.
            WorldLevelDefinitionManager.RewardData rewardData = null;
            if (CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal ||
                CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
            {
                // The time is truncated to whole units, and the current battery star amount is
                // sent.
                if (CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
                    AnalyticsHandler.NormalLevelCompletedFirstTime(CurrentActiveLevel.CurrentLevelNr, false, (int)CurrentActiveLevel.TimeUsed, CurrentActiveLevel.HudBattery.CurrentStarAmount());
                else
                {
                    AnalyticsHandler.BonusLevelCompleted(CurrentActiveLevel.CurrentLevelNr, CurrentActiveLevel.CurrentBonusNr, (int)CurrentActiveLevel.TimeUsed, CurrentActiveLevel.HudBattery.CurrentStarAmount());
                }

                // World 2, level 4, bonus 3 gives "2-4-3". A normal level gives "2-4".
                string levelKey = GetLevelKey(CurrentActiveLevel.CurrentLevelNr, CurrentActiveLevel.CurrentBonusNr);
                rewardData = Manager<WorldLevelDefinitionManager>.Instance.GetRewardData(CurrentWorldNr,
                    CurrentActiveLevel.CurrentLevelNr, CurrentActiveLevel.CurrentBonusNr);
                // A chest is granted once per level key. After it is recorded, later completions
                // of the same level fall through to the plain completion screen. The world's last
                // level and a track's last bonus level give theirs through the chest on the map.
                if (GetReceivedBonusLevelChest(levelKey) || (CurrentActiveLevel.CurrentBonusNr > 0
                    ? Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(CurrentWorldNr, CurrentActiveLevel.CurrentLevelNr).BonusLevels.Count == CurrentActiveLevel.CurrentBonusNr
                    : Manager<WorldLevelDefinitionManager>.Instance.IsLastLevelOfWorld(CurrentWorldNr, CurrentActiveLevel.CurrentLevelNr)))
                {
                    rewardData = null;
                }
                else if (rewardData != null)
                {
                    // Recording the chest also removes its key from the can-open list. The reward
                    // screen opens before EndLevel, and the return keeps the completion screen
                    // from opening over it.
                    Manager<LevelManager>.Instance.SetReceivedBonusLevelChest(levelKey);
                    Manager<MenuManager>.Instance.ShowScreen(ScreenType.ReceiveReward);
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OpenenedChest);
                    Manager<MenuManager>.Instance.GetCurrentScreenInfo().Screen.GetComponent<ReceiveRewardScreen>()
                        .StartCollectReward(rewardData);
                    EndLevel(ResultLevelEnded.Won);
                    return;
                }
            }

            // Plain completion path: the completion screen is shown first, then the level is ended
            // as Won.
            Debug.Log("finish screen open now!");
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelCompleted);
            EndLevel(ResultLevelEnded.Won);
        }

        /// <summary>
        /// Does nothing when no level was ever loaded. Because it does not clear
        /// CurrentActiveLevel, a second call runs the whole teardown again and raises OnLevelEnded
        /// again.
        /// </summary>
        public void EndLevel(ResultLevelEnded result)
        {
            if (CurrentActiveLevel == null)
            {
                return;
            }

            // Unpauses the level before ending it, so it does not end in a paused state.
            CurrentActiveLevel.PauseTheGame(false);

            if (OnLevelEnded != null)
            {
                OnLevelEnded();
            }

            CurrentActiveLevel.LevelEndResult = result;
            CurrentActiveLevel.CurrentGamePlayMode = ActiveLevel.GamePlayMode.STOPPED;
            Manager<MenuManager>.Instance.GetScreen(ScreenType.InGame).GetComponent<GameScreen>()
                .DeleteBackgrounds();
            Background.SetActive(false);
            // Drops all load subscribers before the objects are destroyed, so the next level
            // starts with no stale handlers.
            OnLevelLoaded = null;
            _levelBuilder.DestroyAllLevelGameObjects();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raises OnLevelLoaded only when it has subscribers.
        /// </summary>
        public void LevelLoaded()
        {
            if (OnLevelLoaded != null)
            {
                OnLevelLoaded();
            }
        }

        /// <summary>
        /// Raises the return event with the given numbers and then the button-info event.
        /// </summary>
        public void GoBackToLevelSelectionFromLevel(int numberBonusLevel, int numberNormalLevel, bool levelWasRestarted)
        {
            if (OnReturnToLevelSelectionFromEndLevel != null)
            {
                OnReturnToLevelSelectionFromEndLevel(numberBonusLevel, numberNormalLevel, levelWasRestarted);
            }

            if (OnBackToLevelSelectionButtonInfoEvent != null)
            {
                OnBackToLevelSelectionButtonInfoEvent();
            }
        }

        /// <summary>
        /// Raises only the button-info event, without the level numbers the return event carries.
        /// </summary>
        public void GoBackToLevelSelectionUpdateButtons()
        {
            if (OnBackToLevelSelectionButtonInfoEvent != null)
            {
                OnBackToLevelSelectionButtonInfoEvent();
            }
        }

        #endregion

        /// <summary>
        /// Kills tweens, records the skip and ends the level as Skipped, then raises the unlocked
        /// maximum by one. It reports bonus -1 with the level number, then opens level selection.
        /// </summary>
        public void SkipCurrentLevel(StartedLevelBy startedBy)
        {
            DOTween.KillAll();
            SetSkippedLevel(CurrentActiveLevel.CurrentLevelNr);
            EndLevel(ResultLevelEnded.Skipped);
            UserDataManager.MaximumUnlockedLevel++;
            GoBackToLevelSelectionFromLevel(-1, CurrentActiveLevel.CurrentLevelNr, false);
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
        }

        /// <summary>
        /// Stores the world-qualified key, such as "1-4-2" for world 1, level 4, bonus 2.
        /// </summary>
        private void BonusLevelCleared()
        {
            SetCompletedBonusLevel(GetLevelKey(CurrentActiveLevel.CurrentLevelNr, CurrentActiveLevel.CurrentBonusNr));
        }

        /// <summary>
        /// Only sets the unlocked maximum back to 1. Every other progress collection stays as it
        /// is.
        /// </summary>
        public void ResetLevelProgress()
        {
            UserDataManager.MaximumUnlockedLevel = 1;
        }

        /// <summary>
        /// When there is no next level, reported as world 0 level 0, the maximum goes one past
        /// world 1's level count only if it equals that count. For example, with 30 levels and a
        /// maximum of 30, it becomes 31.
        /// </summary>
        private void UpdateIfNeededLastUnlockedWorldLevel()
        {
            var nextWorldLevel =
                Manager<WorldLevelDefinitionManager>.Instance.GetNextWorldLevelInformation(CurrentWorldNr, CurrentActiveLevel.CurrentLevelNr);

            if (nextWorldLevel.World == 0 && nextWorldLevel.Level == 0)
            {
                int maxLevelsInWorld1 = Manager<WorldLevelDefinitionManager>.Instance.GetNumberOfLevelsInWorld(1);
                if (UserDataManager.MaximumUnlockedLevel == maxLevelsInWorld1)
                {
                    UserDataManager.MaximumUnlockedLevel += 1;
                }
            }
            else
            {
                // In world 1, finishing level 6 while the maximum is 6 sets it to the next level's
                // number, 7. Finishing level 3 at the same maximum leaves it unchanged.
                if (CurrentWorldNr == 1 && CurrentActiveLevel.CurrentLevelNr == UserDataManager.MaximumUnlockedLevel)
                {
                    UserDataManager.MaximumUnlockedLevel = nextWorldLevel.Level;
                }
            }
        }

        /// <summary>
        /// Logs onboarding step "A" once, flags the app as started and loads star data for the top
        /// bar.
        /// </summary>
        public void StartGame()
        {
            if (!UserDataManager.IsOnBoardingStepFinished("A"))
            {
                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OnBoard_AppStart);
                UserDataManager.OnBoardingAddStep("A");
            }

            Manager<PerformanceManager>.Instance.AppStarted = true;
            Manager<MenuManager>.Instance.TopBar.InitializeStarData();

            // The setting is trimmed and lower-cased, so " Swipe " also selects swipe-only
            // movement.
            UseSwipeOnlyMovement = RemoteSettings.Settings.SwipeType.Trim().ToLower() == "swipe";
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.SwipeScenario, "SwipeScenario", RemoteSettings.Settings.SwipeType.Trim().ToLower());

            // Exactly one branch runs: the privacy policy while it is unaccepted (0), otherwise
            // the tutorial, otherwise a promo with the feedback banner, otherwise the banner
            // alone. The Facebook auto-login check runs after any branch.
            if (UserDataManager.AcceptedPolicy == 0)
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.PrivacyPolicy, true);
            }
            else if (!Manager<TutorialManager>.Instance.IsFirstTimeTutorialSequenceCompleted())
            {
                Debug.Log("Start Tutor from StartGame Levelmanager");
                Manager<TutorialManager>.Instance.StartFirstTimeTutorialSequence();
            }
            else if(Manager<MenuManager>.Instance.CanShowPromoPopupStart())
            {
                Manager<MenuManager>.Instance.ShowPromoPopup(PromoMomentType.StartApp);
                Manager<MenuManager>.Instance.ActivateFeedBackBanner();
            }
            else
            {
                Manager<MenuManager>.Instance.ActivateFeedBackBanner();
            }

            Manager<FacebookManager>.Instance.CheckAutoLoginFacebook();
        }

        /// <summary>
        /// Counts starts per level number, beginning at 1. It creates the store if it does not
        /// exist yet.
        /// </summary>
        private void IncreaseAttempt(string levelName)
        {
            int amount;
            var attempts = new Dictionary<string, int>();

            if (UserDataManager.AttemptsPerLevel == null)
                UserDataManager.AttemptsPerLevel = new Dictionary<string, int>();

            attempts = UserDataManager.AttemptsPerLevel;

            if (attempts.TryGetValue(levelName, out amount))
            {
                amount++;
                attempts[levelName] = amount;
            }
            else
            {
                attempts.Add(levelName, 1);
            }

            // The dictionary is assigned back to its property after being changed in place.
            UserDataManager.AttemptsPerLevel = attempts;
        }

        /// <summary>
        /// Returns 0 for a level never started and creates the store as a side effect.
        /// </summary>
        public int ReceiveAttemptAmount(string levelName)
        {
            if (UserDataManager.AttemptsPerLevel == null)
                UserDataManager.AttemptsPerLevel = new Dictionary<string, int>();

            if (UserDataManager.AttemptsPerLevel.ContainsKey(levelName))
            {
                return UserDataManager.AttemptsPerLevel[levelName];
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 for a level never completed and creates the store as a side effect.
        /// </summary>
        public int ReceiveCompleteAmount(string levelName)
        {
            if (UserDataManager.CompletesPerLevel == null)
                UserDataManager.CompletesPerLevel = new Dictionary<string, int>();

            if (UserDataManager.CompletesPerLevel.ContainsKey(levelName))
            {
                return UserDataManager.CompletesPerLevel[levelName];
            }

            return 0;
        }
        /// <summary>
        /// Counts completions per level number.
        /// </summary>
        public void IncreaseCompleteLevelAmount(string levelName)
        {
            int amount;
            var completes = new Dictionary<string, int>();

            if (UserDataManager.CompletesPerLevel == null)
                UserDataManager.CompletesPerLevel = new Dictionary<string, int>();

            completes = UserDataManager.CompletesPerLevel;

            if (completes.TryGetValue(levelName, out amount))
            {
                amount++;
                completes[levelName] = amount;
            }
            else
            {
                // The first completion stores 1, and each later one adds 1.
                completes.Add(levelName, 1);
            }

            UserDataManager.CompletesPerLevel = completes;
        }

        /// <summary>
        /// Adding a key twice has no effect, because the list keeps only one copy of each key.
        /// </summary>
        public void SetCompletedBonusLevel(string levelId)
        {
            if (UserDataManager.CompletedBonusLevels == null)
                UserDataManager.CompletedBonusLevels = new List<string>();

            var items = UserDataManager.CompletedBonusLevels;

            if (!items.Contains(levelId))
            {
                items.Add(levelId);
            }

            UserDataManager.CompletedBonusLevels = items;
        }

        public bool GetCompletedBonusLevel(string levelId)
        {
            if (UserDataManager.CompletedBonusLevels == null)
                UserDataManager.CompletedBonusLevels = new List<string>();

            return UserDataManager.CompletedBonusLevels.Contains(levelId);
        }

        /// <summary>
        /// After this call a key is in the received list and not in the can-open list, so a chest
        /// cannot be in both.
        /// </summary>
        public void SetReceivedBonusLevelChest(string levelId)
        {
            if (UserDataManager.ReceivedBonusLevelChests == null)
                UserDataManager.ReceivedBonusLevelChests = new List<string>();

            var items = UserDataManager.ReceivedBonusLevelChests;

            if (!items.Contains(levelId))
            {
                items.Add(levelId);
            }

            UserDataManager.ReceivedBonusLevelChests = items;
            RemoveItemCanOpenBonusLevelChest(levelId);
        }

        /// <summary>
        /// The first star amount stored wins. A later call for the same key, such as 3 stars after
        /// 1, returns without changing anything.
        /// </summary>
        public void SetLevelAlreadyCompleted(string levelId, int starAmount)
        {
            if (UserDataManager.LevelAlreadyCompleted == null)
            {
                UserDataManager.LevelAlreadyCompleted = new Dictionary<string, int>();
            }

            var items = UserDataManager.LevelAlreadyCompleted;

            if (items.ContainsKey(levelId))
                return;

            items.Add(levelId, starAmount);
            UserDataManager.LevelAlreadyCompleted = items;
        }

        /// <summary>
        /// Returns -1 when nothing is stored.
        /// </summary>
        public int GetLevelAlreadyCompleted(string levelId)
        {
            // Creates the store and returns -1 when it does not exist yet.
            if (UserDataManager.LevelAlreadyCompleted == null)
            {
                UserDataManager.LevelAlreadyCompleted = new Dictionary<string, int>();
                return -1;
            }

            if (UserDataManager.LevelAlreadyCompleted.ContainsKey(levelId))
                return UserDataManager.LevelAlreadyCompleted[levelId];

            return -1;
        }

        /// <summary>
        /// Adds the key only when it is missing, creating the list first if needed.
        /// </summary>
        public void SetLevelAlreadyFinalFinished(string levelId)
        {
            if (UserDataManager.LevelFinalCompleted == null)
            {
                UserDataManager.LevelFinalCompleted = new List<string>();
            }

            var items = UserDataManager.LevelFinalCompleted;

            if (!items.Contains(levelId))
                items.Add(levelId);

            UserDataManager.LevelFinalCompleted = items;
        }

        /// <summary>
        /// Returns false for an unknown key and creates the list as a side effect.
        /// </summary>
        public bool GetLevelAlreadyFinalFinished(string levelId)
        {
            if (UserDataManager.LevelFinalCompleted == null)
            {
                UserDataManager.LevelFinalCompleted = new List<string>();
            }

            return UserDataManager.LevelFinalCompleted.Contains(levelId);
        }

        /// <summary>
        /// StartLevel reads this list through GetLevelAlreadyStartedOnce, using bare level-number
        /// text, to decide the previous-level and onboarding reports.
        /// </summary>
        public void SetLevelAlreadyStartedOnce(string levelId)
        {
            if (UserDataManager.LevelAlreadyStarted == null)
            {
                UserDataManager.LevelAlreadyStarted = new List<string>();
            }

            var items = UserDataManager.LevelAlreadyStarted;

            if (!items.Contains(levelId))
                items.Add(levelId);

            UserDataManager.LevelAlreadyStarted = items;
        }

        /// <summary>
        /// Returns false when the key is absent, including right after the list is created.
        /// </summary>
        public bool GetLevelAlreadyStartedOnce(string levelId)
        {
            if (UserDataManager.LevelAlreadyStarted == null)
            {
                UserDataManager.LevelAlreadyStarted = new List<string>();
            }

            return UserDataManager.LevelAlreadyStarted.Contains(levelId);
        }

        /// <summary>
        /// Stores each key once in its own list, separate from the normal-level start list.
        /// </summary>
        public void SetBonusLevelAlreadyStartedOnce(string levelId)
        {
            if (UserDataManager.BonusLevelAlreadyStarted == null)
            {
                UserDataManager.BonusLevelAlreadyStarted = new List<string>();
            }

            var items = UserDataManager.BonusLevelAlreadyStarted;

            if (!items.Contains(levelId))
                items.Add(levelId);

            UserDataManager.BonusLevelAlreadyStarted = items;
        }

        /// <summary>
        /// Returns false for an unknown key and creates the list as a side effect.
        /// </summary>
        public bool GetBonusLevelAlreadyStartedOnce(string levelId)
        {
            if (UserDataManager.BonusLevelAlreadyStarted == null)
            {
                UserDataManager.BonusLevelAlreadyStarted = new List<string>();
            }

            return UserDataManager.BonusLevelAlreadyStarted.Contains(levelId);
        }

        /// <summary>
        /// Stores each key once, creating the list first if needed.
        /// </summary>
        public void SetBonusLevelFirstComplete(string levelId)
        {
            if (UserDataManager.BonusLevelFirstComplete == null)
            {
                UserDataManager.BonusLevelFirstComplete = new List<string>();
            }

            var items = UserDataManager.BonusLevelFirstComplete;

            if (!items.Contains(levelId))
                items.Add(levelId);

            UserDataManager.BonusLevelFirstComplete = items;
        }

        /// <summary>
        /// Returns false for an unknown key and creates the list as a side effect.
        /// </summary>
        public bool GetBonusLevelFirstComplete(string levelId)
        {
            if (UserDataManager.BonusLevelFirstComplete == null)
            {
                UserDataManager.BonusLevelFirstComplete = new List<string>();
            }

            return UserDataManager.BonusLevelFirstComplete.Contains(levelId);
        }

        /// <summary>
        /// CompleteLevel reads this with a world-qualified key to grant each chest only once.
        /// </summary>
        public bool GetReceivedBonusLevelChest(string levelId)
        {
            if (UserDataManager.ReceivedBonusLevelChests == null)
                UserDataManager.ReceivedBonusLevelChests = new List<string>();

            return UserDataManager.ReceivedBonusLevelChests.Contains(levelId);
        }

        /// <summary>
        /// Stores each key once. SetReceivedBonusLevelChest removes it again.
        /// </summary>
        public void SetCanOpenBonusLevelChest(string levelId)
        {
            if (UserDataManager.CanOpenBonusLevelChests == null)
                UserDataManager.CanOpenBonusLevelChests = new List<string>();

            var items = UserDataManager.CanOpenBonusLevelChests;

            if (!items.Contains(levelId))
            {
                items.Add(levelId);
            }

            UserDataManager.CanOpenBonusLevelChests = items;
        }

        /// <summary>
        /// Removing a key that is not there changes nothing.
        /// </summary>
        public void RemoveItemCanOpenBonusLevelChest(string levelId)
        {
            if (UserDataManager.CanOpenBonusLevelChests == null)
                UserDataManager.CanOpenBonusLevelChests = new List<string>();

            var items = UserDataManager.CanOpenBonusLevelChests;

            if (items.Contains(levelId))
            {
                items.Remove(levelId);
            }

            UserDataManager.CanOpenBonusLevelChests = items;
        }

        /// <summary>
        /// The skip is logged as a completion, with skipped true, time 0 and stars 0, before the
        /// duplicate check, so repeat skips are logged again. Skips are stored by plain level
        /// number, not per world.
        /// </summary>
        public void SetSkippedLevel(int levelId)
        {
            AnalyticsHandler.NormalLevelCompletedFirstTime(levelId, true, 0, 0);
            var items = UserDataManager.SkippedLevels;

            if (items == null)
                items = new List<int>();

            if (!items.Contains(levelId))
            {
                items.Add(levelId);
            }

            UserDataManager.SkippedLevels = items;
        }

        /// <summary>
        /// Returns false when the list has never been created.
        /// </summary>
        public bool GetSkippedLevel(int levelId)
        {
            if (UserDataManager.SkippedLevels != null && UserDataManager.SkippedLevels.Contains(levelId))
                return true;

            return false;
        }

        /// <summary>
        /// A null list stays null, because it is assigned back as it is.
        /// </summary>
        public void RemoveSkippedLevel(int levelId)
        {
            var items = UserDataManager.SkippedLevels;

            if (items != null && items.Contains(levelId))
            {
                items.Remove(levelId);
            }

            UserDataManager.SkippedLevels = items;
        }

        /// <summary>
        /// Returns false for an unknown key and creates the list as a side effect.
        /// </summary>
        public bool CanOpenBonusLevelChest(string levelId)
        {
            if (UserDataManager.CanOpenBonusLevelChests == null)
                UserDataManager.CanOpenBonusLevelChests = new List<string>();

            return UserDataManager.CanOpenBonusLevelChests.Contains(levelId);
        }

        /// <summary>
        /// In world 3, level 5 with bonus 2 gives "3-5-2", and a bonus of 0 or below gives "3-5".
        /// With useWorld false the keys are "5-2" and "5".
        /// </summary>
        public string GetLevelKey(int levelNr, int bonusNr = -1, bool useWorld = true)
        {
            if (useWorld)
            {
                if (bonusNr > 0)
                {
                    return $"{CurrentWorldNr}-{levelNr}-{bonusNr}";
                }

                return $"{CurrentWorldNr}-{levelNr}";
            }

            if (bonusNr > 0)
            {
                return $"{levelNr}-{bonusNr}";
            }

            return $"{levelNr}";
        }
    }
}
