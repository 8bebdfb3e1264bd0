/*
 * Controls which UI screen and popup are visible. Awake maps screen and popup types to serialized
 * scene objects, and the show and close methods switch between them with SetActive while
 * remembering the current and previous ones. A list of popup types records the order in which
 * popups were opened. The Escape key, handled through GoBackInScreenFlow, steps back through that
 * list before acting on the current screen. Promo popups are kept in a separate map and appear
 * only when remotely configured start counters and time gaps allow it. Events tell listeners when
 * a popup opens or closes and when the screen changes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MazeGame.UI;
using MazeGame.Util.Device;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using UnityEngine;

namespace MazeGame.Managers
{
    /// <summary>
    /// Reached through Manager&lt;MenuManager&gt;.Instance. Awake must run before any other method,
    /// because it builds the lookup maps and the popup sequence list that those methods index into.
    /// </summary>
    public class MenuManager : Manager<MenuManager>
    {
        #region Delegates

        public delegate void OpenPopup(PopUpType popUpType);

        public delegate void ClosePopup();

        public delegate void ScreenChange(ScreenInfo screen);

        #endregion Delegates

        #region Serialized fields

        [SerializeField] private GameObject _feedBackBannerBottom = null;
        /// <summary>
        /// Inspector list that Awake turns into _promoPopups. A duplicate PromoType makes
        /// Dictionary.Add throw, which stops filling at that entry; the error is only logged.
        /// </summary>
        [SerializeField] private List<PromoPopData> _allPromoPopups = null;

        [Header("Screen prefabs")] [SerializeField]
        private GameObject _levelSelectionScreen;

        [SerializeField] private GameObject _inGameScreen;
        [SerializeField] private GameObject _shopScreen;
        [SerializeField] private GameObject _levelCompletedScreen;
        [SerializeField] private GameObject _levelFailedScreen;
        [SerializeField] private GameObject _testLevelSelectionScreen;
        [SerializeField] private GameObject _customizePlayerScreen;
        [SerializeField] private GameObject _receiveReward;
        [SerializeField] private GameObject _equipSkin;


        [Header("Popup prefabs")] [SerializeField]
        private GameObject _testLevelPopUp;

        [SerializeField] private GameObject _testWorldPopUp;
        [SerializeField] private GameObject _settingsPopUp;
        [SerializeField] private GameObject _optionsPopUp;
        [SerializeField] private GameObject _quitLevelPopUp;
        [SerializeField] private GameObject _tutorialPopUp;
        [SerializeField] private GameObject _playerImpactPopUp;
        [SerializeField] private GameObject _restartLevelPopUp;
        [SerializeField] private GameObject _revivePopUp;
        [SerializeField] private GameObject _rewardedVideo;
        [SerializeField] private GameObject _watchSolution;
        [SerializeField] private GameObject _skipLevel;
        [SerializeField] private GameObject _panicPopUp;
        [SerializeField] private GameObject _shopPopUp;
        [SerializeField] private GameObject _extraBonusSkinsPopUp;
        [SerializeField] private GameObject _RewardedVideoFailedPopUp;
        [SerializeField] private GameObject _RefillBatteryPopUp;
        [SerializeField] private GameObject _UnlockedFirstBonusLevelPopup;
        [SerializeField] private GameObject _ErrorPopUp;
        [SerializeField] private GameObject _ErrorLoadingIAPPopUp;
        [SerializeField] private GameObject _PrivacyPolicyPopUp;
        [SerializeField] private GameObject _ContactUsPopup;
        [SerializeField] private GameObject _startLevelPopUp;
        [SerializeField] private GameObject _coinOrRewardPopUp;
        [SerializeField] private GameObject _startLevelBannerPopUp;
        [SerializeField] private GameObject _levelCompletedPopUp;
        [SerializeField] private GameObject _autoLevelTestPopup;
        [SerializeField] private GameObject _solutionOptionsPopUp;
        [SerializeField] private GameObject _facebookPopUp;

        [Header("Canvasses")] [SerializeField] private GameObject _mechanicCanvas;
        [SerializeField] private GameObject _backgroundCanvas;

        [Header("Scripts")] [SerializeField] private UiAnimations _uiAnimations;
        [SerializeField] private InfoTopBar _topBar;

        #endregion Serialized fields

        #region Events

        /// <summary>
        /// Raised by ShowPopUp even when the mapped popup object is null.
        /// </summary>
        public event OpenPopup OnOpenPopup; //Trigger when user opens popup
        /// <summary>
        /// Raised by every ClosePopUp call, including calls made while no popup is open.
        /// </summary>
        public event ClosePopup OnClosePopup; //Trigger when popup closes
        public event ScreenChange OnScreenChange; //Trigger when user goes to different screen

        #endregion Events

        #region Properties

        /// <summary>
        /// Built once in Awake. Every lookup goes through the indexer, so a ScreenType with no
        /// entry here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ScreenType, ScreenInfo> _screens;
        private Dictionary<PopUpType, GameObject> _popUps;
        private Dictionary<PromoPopupType, PromoPopData> _promoPopups;

        /// <summary>
        /// Popup types in the order they were opened. The last entry is the popup on top, and back
        /// navigation removes entries from the end.
        /// </summary>
        private List<PopUpType> _popupOpenedSequence;
        private ScreenInfo _currentScreen;
        private GameObject _currentPopUp;

        /// <summary>
        /// Set only when ShowScreen leaves a screen, so it stays null until a second screen has
        /// been shown. ShowPreviousScreen and the Shop back case read its Type.
        /// </summary>
        private ScreenInfo _previousScreen;
        private GameObject _previousPopUp;
        /// <summary>
        /// DateTime.MinValue means no promo has been shown this session. The field is not stored,
        /// so each launch starts at MinValue.
        /// </summary>
        private DateTime _lastTimePromoCurrentSession;
        private GameObject _currentPromoPopUp;

        #endregion Properties

        #region Getters / Setters

        public GameObject MechanicCanvas => _mechanicCanvas;

        public InfoTopBar TopBar => _topBar;

        public GameObject PlayerImpactPopUp => _playerImpactPopUp;

        public UiAnimations UiAnimations => _uiAnimations;

        public GameObject PreviousPopUp => _previousPopUp;

        public ScreenInfo PreviousScreen => _previousScreen;

        /// <summary>
        /// Runs GetComponent on every access instead of caching the component.
        /// </summary>
        public LevelSelectionScreen LevelSelectionScreen => _levelSelectionScreen.GetComponent<LevelSelectionScreen>();

        public bool PopupSequenceContainsPopup => _popupOpenedSequence.Count > 0;

        public List<GameObject> AnimatingLevelSelectionItems { get; set; }

        public bool UserCanInteract { get; set; }

        public bool ItemIsSelect { get; set; }

        #endregion Getters / Setters

        #region Unity

        private void Awake()
        {
            //List of all screens
            UserCanInteract = true;
            // The first start time is saved once as DateTime.ToBinary text. CanShowPromoPopUp
            // parses it back with Convert.ToInt64 and DateTime.FromBinary to measure the time
            // since installation.
            if (UserDataManager.TimeFirstStartUp == string.Empty)
                UserDataManager.TimeFirstStartUp = DateTime.Now.ToBinary().ToString();
            AnimatingLevelSelectionItems = new List<GameObject>();

            // Each screen object needs a ScreenBase component for
            // UpdateLayoutScreensBasedOnBannerHeight, plus the specific screen components that
            // GoBackInScreenFlow fetches.
            _screens = new Dictionary<ScreenType, ScreenInfo>()
            {
                {ScreenType.LevelSelection, new ScreenInfo(_levelSelectionScreen, ScreenType.LevelSelection)},
                {ScreenType.InGame, new ScreenInfo(_inGameScreen, ScreenType.InGame)},
                {ScreenType.LevelCompleted, new ScreenInfo(_levelCompletedScreen, ScreenType.LevelCompleted)},
                {ScreenType.LevelFailed, new ScreenInfo(_levelFailedScreen, ScreenType.LevelFailed)},
                {ScreenType.Shop, new ScreenInfo(_shopScreen, ScreenType.Shop)},
                {ScreenType.TestLevelSelection, new ScreenInfo(_testLevelSelectionScreen, ScreenType.TestLevelSelection)},
                {ScreenType.CustomizePlayer, new ScreenInfo(_customizePlayerScreen, ScreenType.CustomizePlayer)},
                {ScreenType.ReceiveReward,new ScreenInfo(_receiveReward, ScreenType.ReceiveReward)},
                {ScreenType.EquipSkin,new ScreenInfo(_equipSkin, ScreenType.EquipSkin)}
            };

            //List of all popups
            _popUps = new Dictionary<PopUpType, GameObject>()
            {
                {PopUpType.TestLevel, _testLevelPopUp},
                {PopUpType.TestWorld, _testWorldPopUp},
                {PopUpType.Settings, _settingsPopUp},
                {PopUpType.Options, _optionsPopUp},
                {PopUpType.QuitLevel, _quitLevelPopUp},
                {PopUpType.Tutorial, _tutorialPopUp},
                {PopUpType.LevelRestart, _restartLevelPopUp},
                {PopUpType.Revive, _revivePopUp},
                {PopUpType.RewardedVideo, _rewardedVideo},
                {PopUpType.WatchSolution, _watchSolution},
                {PopUpType.SkipLevel, _skipLevel},
                {PopUpType.Panic, _panicPopUp},
                {PopUpType.Shop, _shopPopUp},
                {PopUpType.ExtraBonusSkins, _extraBonusSkinsPopUp},
                {PopUpType.RewardedVideoFailed, _RewardedVideoFailedPopUp},
                {PopUpType.RefillBattery, _RefillBatteryPopUp},
                {PopUpType.UnlockedFirstBonusLevel, _UnlockedFirstBonusLevelPopup},
                {PopUpType.Error, _ErrorPopUp},
                {PopUpType.ErrorLoadingIAP, _ErrorLoadingIAPPopUp},
                {PopUpType.PrivacyPolicy, _PrivacyPolicyPopUp},
                {PopUpType.ContactUs, _ContactUsPopup},
                {PopUpType.StartLevel, _startLevelPopUp},
                {PopUpType.CoinOrReward, _coinOrRewardPopUp},
                {PopUpType.StartLevelBanner, _startLevelBannerPopUp},
                {PopUpType.LevelCompleted, _levelCompletedPopUp},
                {PopUpType.SolutionOptions, _solutionOptionsPopUp},
                {PopUpType.Facebook, _facebookPopUp}
            };

            FillDictionaryPromoPopups();
            _previousPopUp = null;
            _previousScreen = null;
            _currentPopUp = null;

            Manager<AdvertisingManager>.Instance.HideBanner();
            // Creates the sequence list that every sequence method assumes exists.
            CleanPopupSequence();
        }

        private void Update()
        {
            // Unity also reports the Android back button as Escape, so both inputs take this path.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Manager<AudioManager>.Instance.PlayButtonClick();
                GoBackInScreenFlow();
            }
        }

        private void OnDestroy()
        {
            _promoPopups = null;
            // Passing true kills all running tweens and clears DOTween's own state, so no tween
            // keeps animating UI after this manager is gone.
            DOTween.Clear(true);
        }

        #endregion Unity

        #region PopupSequenceMethods

        //The popupOpenedSequence is used to know what the last opened popup was and how to retrace the players steps when using the back button
        public void CleanPopupSequence()
        {
            _popupOpenedSequence = new List<PopUpType>();
        }

        public void AddPopupToPopupOpenedSequence(PopUpType popUpType)
        {
            // Duplicates are allowed, so reopening a popup that is already in the list adds a
            // second entry.
            _popupOpenedSequence.Add(popUpType);
        }

        public void RemovePopupFromPopupOpenedSequence(PopUpType popUpType)
        {
            // List.Remove drops only the earliest matching entry, so if a type was opened twice,
            // its later entry stays.
            if (_popupOpenedSequence.Contains(popUpType))
                _popupOpenedSequence.Remove(popUpType);
        }

        public void RemoveAllPopupsFromOpenedSequenceExcept(PopUpType popUpType)
        {
            // Walks from the end so that RemoveAt does not shift indices that have not been
            // visited yet. Example: [A,B,A,C] keeping A removes C, keeps A, removes B, keeps A,
            // leaving [A,A].
            for (int i = _popupOpenedSequence.Count; i > 0; i--)
            {
                if (_popupOpenedSequence.Count >= i && _popupOpenedSequence[i - 1] != popUpType)
                    _popupOpenedSequence.RemoveAt(i - 1);
            }
        }

        private PopUpType RemoveLastOpenedPopupInSequence()
        {
            // PopUpType.None signals that the list was empty.
            if (_popupOpenedSequence.Count == 0)
                return PopUpType.None;

            PopUpType popupToRemove = _popupOpenedSequence[_popupOpenedSequence.Count - 1];
            _popupOpenedSequence.RemoveAt(_popupOpenedSequence.Count - 1);
            return popupToRemove;
        }

        public bool PopupSequenceContainsType(PopUpType popUpType)
        {
            return _popupOpenedSequence.Contains(popUpType);
        }

        public void GotoPreviousStepInPopupSequence()
        {
            Debug.Log("popup sequence: " + _popupOpenedSequence.Count);
            if (_popupOpenedSequence.Count == 0)
                return;

            //Make the back button not do anything when on the privacypolicy
            if (_popupOpenedSequence[_popupOpenedSequence.Count - 1] == PopUpType.PrivacyPolicy)
                return;

            Dbug.Log("POPUPSEQ: goto previous step ");
            PopUpType closingPopup = RemoveLastOpenedPopupInSequence();

            // The new top entry is reopened with addToPopupSequence false, so it is not appended
            // to the list a second time.
            if (_popupOpenedSequence.Count > 0)
            {
                ShowPopUp(_popupOpenedSequence[_popupOpenedSequence.Count - 1], false);
            }
            else
            {
                // With no popups left, closing the LevelCompleted popup on the LevelCompleted
                // screen leads to level selection, where ShowScreen also closes the popup.
                // Otherwise the popup closes and the current screen and its top bar are shown
                // again.
                if (GetCurrentScreenInfo().Type == ScreenType.LevelCompleted &&
                    closingPopup == PopUpType.LevelCompleted)
                {
                    ShowScreen(ScreenType.LevelSelection);
                    return;
                }
                ClosePopUp();
                ShowCurrentScreen();
            }
        }

        public void CloseAllPopupsInSequence()
        {
            // Hides the open popup, stores it as the previous popup and raises OnClosePopup before
            // the list is reset.
            ClosePopUp();
            CleanPopupSequence();
        }

        #endregion PopupSequenceMethods


        #region PromoPopups

        /// <summary>
        /// Serializable so that type-to-object pairs can be filled in from the inspector through
        /// _allPromoPopups.
        /// </summary>
        [Serializable]
        public class PromoPopData
        {
            public PromoPopupType PromoType;
            public GameObject PromoGameObject;
        }

        private void FillDictionaryPromoPopups()
        {
            _promoPopups = new Dictionary<PromoPopupType, PromoPopData>();
            try
            {
                foreach (var promoPop in _allPromoPopups)
                {
                    _promoPopups.Add(promoPop.PromoType, promoPop);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Error looping: " + e.Message);
            }
        }

        /// <summary>
        /// Determines if a promo popup should be shown based on local variables
        /// Both promo closed checks and closed checks
        /// </summary>
        /// <returns></returns>
        public bool CanShowPromoPopupStart()
        {
            //first check if the promo firsttime is done
            if (RemoteSettings.Settings.start_delay_firsttime > UserDataManager.CurrentStartDelayFirstTime)
            {
                // Counts app starts until the first-time delay is reached. Example: with
                // start_delay_firsttime 2, the first two calls move the counter 0→1 and 1→2 and
                // return false, and the third call finds them equal.
                UserDataManager.CurrentStartDelayFirstTime += 1;
                return false;
            }

            // The counter stays equal until CanShowPromoPopUp passes its installation-age check.
            // That check sets the counter one above the setting, so later calls skip both
            // first-time branches.
            if (RemoteSettings.Settings.start_delay_firsttime == UserDataManager.CurrentStartDelayFirstTime)
            {
                return CanShowPromoPopUp();
            }


            //now the firsttime is done, now it isn't...( 0 is gone)
            if (RemoteSettings.Settings.start_freq > UserDataManager.CurrentStartFreq)
            {
                // Example: with start_freq 3, three calls raise the counter to 3 and return false,
                // and the fourth call resets it to 0 and asks CanShowPromoPopUp. A promo is
                // therefore considered on every fourth start.
                UserDataManager.CurrentStartFreq += 1;
                return false;
            }

            if (RemoteSettings.Settings.start_freq == UserDataManager.CurrentStartFreq)
            {
                UserDataManager.CurrentStartFreq = 0;
                return CanShowPromoPopUp();
            }

            // Reached only when the stored counter is above start_freq.
            return false;
        }

        public bool CanShowPromoPopUp()
        {
            if (UserDataManager.TimeFirstStartUp == string.Empty)
                return false;

            // Until this gate passes once, the decision rests only on seconds since the first
            // start. Math.Abs counts a negative difference by its size.
            if (!Convert.ToBoolean(UserDataManager.MinSecInstallationPromoDone))
            {
                DateTime dtStart = DateTime.FromBinary(Convert.ToInt64(UserDataManager.TimeFirstStartUp));
                DateTime dtEnd = DateTime.Now;
                TimeSpan ts = dtEnd.Subtract(dtStart);
                if (Math.Abs(ts.TotalSeconds) >= RemoteSettings.Settings.min_sec_installation_promo)
                {
                    // Marks the gate as done and pushes the first-time counter past its setting,
                    // so CanShowPromoPopupStart moves on to the frequency counter.
                    UserDataManager.MinSecInstallationPromoDone = 1;
                    UserDataManager.CurrentStartDelayFirstTime =
                        (int) RemoteSettings.Settings.start_delay_firsttime + 1;
                    return true;
                }

                return false;
            }

            // Once the installation gate is done, the first promo of a session is allowed straight
            // away.
            if (_lastTimePromoCurrentSession == DateTime.MinValue)
                return true;

            TimeSpan timeSpan = DateTime.Now.Subtract(_lastTimePromoCurrentSession);
            // Later promos in the same session need at least min_sec_between_promo seconds since
            // the last promo was shown.
            if (timeSpan.TotalSeconds >= RemoteSettings.Settings.min_sec_between_promo)
                return true;

            return false;
        }

        public void ShowPromoPopup(PromoMomentType momentType)
        {
            string[] showPromos = null;
            // A promo is never opened while a regular popup is open.
            if (GetCurrentPopUp() != null)
                return;
            switch (momentType)
            {
                case PromoMomentType.StartApp:
                    // Each remote setting is a comma-separated list of PromoPopupType names tried
                    // in order. The first one whose "don't ask again" flag is not set is shown and
                    // tracked.
                    showPromos = RemoteSettings.Settings.popups_at_start.Split(',');
                    break;
                case PromoMomentType.CloseApp:
                    showPromos = RemoteSettings.Settings.popups_at_closeapp.Split(',');
                    break;
                case PromoMomentType.FailLevel:
                    showPromos = RemoteSettings.Settings.popups_at_fail_level.Split(',');
                    break;
                case PromoMomentType.CompleteLevel:
                    showPromos = RemoteSettings.Settings.popups_at_complete_level.Split(',');
                    break;
            }

            foreach (var promoPop in showPromos)
            {
                // Enum.IsDefined matches the exact name only. A name that fails ends the whole
                // search, so names listed after it are not tried.
                if (!Enum.IsDefined(typeof(PromoPopupType), promoPop))
                    return;


                PromoPopupType promoPopupType = (PromoPopupType) Enum.Parse(typeof(PromoPopupType), promoPop);
                // The type must also be in _promoPopups; a defined type with no inspector entry
                // makes the indexer throw.
                if (_promoPopups[promoPopupType].PromoGameObject.GetComponent<PromoPopup>()
                    .DontAskAgainIsSet() == false)
                {
                    _promoPopups[promoPopupType].PromoGameObject.SetActive(true);
                    _currentPromoPopUp = _promoPopups[promoPopupType].PromoGameObject;
                    _lastTimePromoCurrentSession = DateTime.Now;
                    return;
                }
            }
        }

        public void ForceOpenPromoPopup(PromoPopupType popupType)
        {
            // The new promo is activated first. CloseCurrentPromoPopUp then hides whichever object
            // was tracked before, and the new one becomes tracked. The session timer restarts, so
            // the spacing check counts from now.
            _promoPopups[popupType].PromoGameObject.SetActive(true);
            CloseCurrentPromoPopUp();
            _currentPromoPopUp = _promoPopups[popupType].PromoGameObject;
            _lastTimePromoCurrentSession = DateTime.Now;
        }

        #endregion PromoPopups

        #region ScreenEvents

        public void UpdateLayoutScreensBasedOnBannerHeight(float bannerHeight)
        {
            foreach (var screen in _screens)
            {
                // Every screen receives the same banner height through its ScreenBase component.
                screen.Value.Screen.GetComponent<ScreenBase>().Initialize(bannerHeight);
            }
        }

        public void ActivateFeedBackBanner()
        {
            _feedBackBannerBottom.SetActive(true);
        }

        public void GoBackInScreenFlow()
        {
            // The back action is disabled while a tutorial level is active.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null &&
                Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.IsTutorial)
                return;

            // Nothing happens before the first ShowScreen call or while interaction is locked.
            if (_currentScreen == null || !UserCanInteract)
                return;
            Dbug.Log($"PopupSequenceContainsPopup..: {_popupOpenedSequence.Count}");
            // Open popups come first: one back press closes only the top popup.
            if (PopupSequenceContainsPopup)
            {
                GotoPreviousStepInPopupSequence();

                // When the last popup over the in-game screen closes, the paused level resumes and
                // the player may move again.
                if (_currentScreen.Type == ScreenType.InGame && PopupSequenceContainsPopup == false)
                {
                    Manager<LevelManager>.Instance.ResumeLevel();
                    Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
                }

                return;
            }

            // Next in priority after regular popups, a tracked promo popup is closed.
            if (_currentPromoPopUp != null)
            {
                CloseCurrentPromoPopUp();
                return;
            }

            if (_currentScreen.Type == ScreenType.ReceiveReward)
                return;

            switch (_currentScreen.Type)
            {
                case ScreenType.LevelSelection:
                    // On level selection, back either shows a close-app promo or quits the
                    // application.
                    if (CanShowPromoPopUp())
                    {
                        ShowPromoPopup(PromoMomentType.CloseApp);
                    }
                    else
                        Application.Quit();

                    break;
                case ScreenType.InGame:
                    if (Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.IsTutorial == false)
                        ShowPopUp(PopUpType.Settings);
                    break;
                case ScreenType.LevelFailed:
                    _currentScreen.Screen.GetComponent<LevelFailedScreen>().GoToLevelSelection();
                    break;
                case ScreenType.CustomizePlayer:
                    ShowScreen(ScreenType.LevelSelection);
                    break;
                case ScreenType.Shop:
                    // Leaving the shop for a level the user is no longer playing goes to level
                    // selection instead of the in-game screen.
                    if (_previousScreen.Type == ScreenType.InGame)
                    {
                        if (Manager<LevelManager>.Instance.CurrentActiveLevel == null ||
                            !Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
                            ShowScreen(ScreenType.LevelSelection);
                        else
                            ShowPreviousScreen();
                    }
                    else
                        ShowPreviousScreen();

                    break;
                case ScreenType.ReceiveReward:
                    _currentScreen.Screen.GetComponent<ReceiveRewardScreen>().SkipSequence();
                    break;
                case ScreenType.LevelCompleted:
                case ScreenType.TestLevelSelection:
                    break;
            }
        }

        //Hides any promo popups with popup blocker over it
        public void CloseCurrentPromoPopUp()
        {
            if (_currentPromoPopUp != null) _currentPromoPopUp.SetActive(false);

            _currentPromoPopUp = null;
        }

        #endregion ScreenEvents

        #region Getters

        public GameObject GetScreen(ScreenType screen)
        {
            var result = _screens[screen].Screen;
            // UnityEngine.Object's != operator treats a destroyed screen as null, so a destroyed
            // object is returned as a real null.
            return result != null ? result : null;
        }

        public ScreenInfo GetCurrentScreenInfo()
        {
            return _currentScreen != null ? _currentScreen : null;
        }

        public GameObject GetPopUp(PopUpType popUp)
        {
            var result = _popUps[popUp];
            // The bool conversion is false for destroyed objects, so callers can test the result
            // with a plain null check.
            return result ? result : null;
        }

        public GameObject GetCurrentPopUp()
        {
            return _currentPopUp ? _currentPopUp : null;
        }

        #endregion Getters

        #region Setters

        public void ShowPopUp(PopUpType popUp, bool addToPopupSequence = true)
        {
            // The indexer throws for any type without an entry in _popUps.
            var toOpen = _popUps[popUp];
            Dbug.Log("POPUPSEQ: SHOWPOPUP: " + popUp.ToString());
            // Only one popup is visible at a time. Closing the open one also stores it as the
            // previous popup and raises OnClosePopup.
            if (_currentPopUp)
                ClosePopUp();

            // A null popup object leaves no popup open and is not recorded in the sequence.
            if (toOpen)
            {
                _currentPopUp = toOpen;
                _currentPopUp.SetActive(true);
                if (addToPopupSequence)
                    AddPopupToPopupOpenedSequence(popUp);
            }

            if (OnOpenPopup != null)
                OnOpenPopup(popUp);
        }

        public void ShowScreen(ScreenType screen)
        {
            // Popups are closed and the sequence is cleared even when the requested screen is
            // already current.
            CloseAllPopupsInSequence();
            if (_currentScreen != null && screen == _currentScreen.Type)
                return;

            var next = _screens[screen];

            if (_currentScreen != null)
            {
                // The outgoing screen becomes the previous one. Example: show A, then B, then call
                // ShowPreviousScreen: A is shown again and B becomes previous.
                _previousScreen = _currentScreen;
                _previousScreen.Screen.SetActive(false);
            }

            if (next != null)
            {
                AnalyticsHandler.LogScreen(screen);
                _topBar.gameObject.SetActive(true);
                _topBar.InitializeTopBar(next.Type);

                _currentScreen = next;

                // Listeners run before the new screen is activated, so during the event the screen
                // object is still inactive.
                if (OnScreenChange != null)
                    OnScreenChange(_currentScreen);

                _currentScreen.Screen.SetActive(true);
            }
        }

        /// <summary>
        /// Swaps the current and previous popups without touching the sequence list or raising
        /// popup events. Example: current X and previous Y become current Y shown and previous X
        /// hidden.
        /// </summary>
        public void ShowPreviousPopUp()
        {
            var prev = _previousPopUp;

            if (_currentPopUp)
            {
                _previousPopUp = _currentPopUp;
                _previousPopUp.SetActive(false);
            }

            if (prev)
            {
                _currentPopUp = prev;
                _currentPopUp.SetActive(true);
            }
        }

        public void ShowPreviousScreen()
        {
            ShowScreen(_previousScreen.Type);
        }

        private void ClosePopUp()
        {
            // Keeps the closed popup as the previous one, so ShowPreviousPopUp can reopen it.
            _previousPopUp = _currentPopUp;

            if (_previousPopUp != null)
                _previousPopUp.SetActive(false);

            _currentPopUp = null;

            if (OnClosePopup != null)
                OnClosePopup();
        }

        public void HideCurrentScreen()
        {
            if (_currentScreen != null) _currentScreen.Screen.SetActive(false);
        }

        public void ShowCurrentScreen()
        {
            if (_currentScreen != null)
            {
                _currentScreen.Screen.SetActive(true);
                _topBar.gameObject.SetActive(true);
                _topBar.InitializeTopBar(_currentScreen.Type);
            }
        }

        public bool ShowPopupWhenNoInternet()
        {
            // Returns true after showing the error popup, so callers can stop an action that needs
            // a connection. The message is set after ShowPopUp has made the popup current.
            if (DeviceInfo.HasInternetConnection == false)
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Error);
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>()
                    .SetMessage(MessagePopUp.Message.NOINTERNET);
                return true;
            }

            return false;
        }

        public void ShowAutoLevelTestPopup()
        {
            // This popup is not in _popUps, so it skips the sequence list, the current-popup
            // tracking and the open event.
            _autoLevelTestPopup.SetActive(true);
        }

        #endregion Setters
    }
}
