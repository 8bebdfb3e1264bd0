using Firebase.Analytics;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util;
using MazeGame.Util.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class LevelCompletedPopup : MonoBehaviour
    {
        [Serializable]
        public struct MechanicConfig
        {
            public WorldLevelDefinitionManager.UnlocksMechanic mechanicType;
            public Sprite mechanicIcon;
        }

        // Mechanic names in inspector
        private const string NAME_ICON_KEY = "KEY";
        private const string NAME_ICON_DOOR = "DOOR";
        private const string NAME_ICON_SWITCH = "SWITCH";
        private const string NAME_ICON_BUTTON = "BUTTON";
        private const string NAME_ICON_BUTTONTIMED = "TIMED BUTTON";
        private const string NAME_ICON_DRAIN = "DRAIN FLOOR";
        private const string NAME_ICON_BRIDGE = "BRIDGE";
        private const string NAME_ICON_BATTERY = "BATTERY";
        private const string NAME_ICON_SPIKE = "SPIKES";
        private const string NAME_ICON_ICE = "ICE";
        private const string NAME_ICON_STOP = "STOP";
        private const string NAME_ICON_MOVEBOX = "MOVE BOX";
        private const string NAME_ICON_PRESSUREPLATE = "PRESSURE PLATE";
        private const string NAME_ICON_EXPLOSINGBOX = "EXPLODING BOX";
        private const string NAME_ICON_ENEMY = "ENEMY";
        private const string NAME_ICON_TURRET = "CANNON";
        private const string NAME_ICON_NUMBER = "NUMBER FLOOR";
        private const string NAME_ICON_PORTAL = "PORTAL";
        private const string NAME_ICON_ROTATOR = "ROTATOR";
        private const string NAME_ICON_DIRECTION = "DIRECTION";
        private const string NAME_ICON_BREAK = "BREAKABLE FLOOR";
        private const string NAME_ICON_PACMAN = "MULTI-DOOR";
        private const string NAME_ICON_ICE2 = "ICE MARKII";
        private const string NAME_ICON_EXIT2 = "MULTI-EXIT";


        private int[] _levelsToShowFacebookPopup = new int[] { 5, 13, 17};

        private Dictionary<WorldLevelDefinitionManager.UnlocksMechanic, Sprite> _mechanicConfigs;
        [SerializeField] private MechanicConfig[] _mechanics;

        [SerializeField] private Image _playerBaseImage;
        [SerializeField] private Image _playerSocketImage;
        [SerializeField] private Image _playerEyeImage;

        [SerializeField] private GameObject _buttonPannelNormal;
        [SerializeField] private GameObject _buttonPannelBonus;

        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Sprite _bonusBackgroundSprite;
        [SerializeField] private Sprite _normalBackgroundSprite;

        [SerializeField] private RectTransform _modalPanel;

        // Bonus level stars/bags/batteries
        [SerializeField] private GameObject _holderBags;       // The game object which contains 'bags'
        [SerializeField] private GameObject[] _bags;           // Batteries in holder which show how many stars you have gotten
        [SerializeField] private GameObject _holderStars;       // The game object which contains 'stars'
        [SerializeField] private GameObject[] _stars;          // Stars in holder which show how many stars you have gotten

        // Informational box
        [SerializeField] private TextMeshProUGUI _titleInfoBox;
        [SerializeField] private TextMeshProUGUI _textInfoBox;
        [SerializeField] private GameObject _newMechanic;
        [SerializeField] private GameObject _textInfoBoxPanel;
        [SerializeField] private TextMeshProUGUI _textMechanic;
        [SerializeField] private Image _iconMechanic;
        [SerializeField] private GameObject _textBox;

        // Restart button
        [SerializeField] private Image _imgRestartBtnNormal;
        [SerializeField] private Image _imgRestartBtnBonus;
        [SerializeField] private Material _imgHighLightMaterialNormalLevel;
        [SerializeField] private Material _imgHighLightMaterialBonusLevel;

        // Button panel normal
        [SerializeField] private TextMeshProUGUI _levelNrText;
        [SerializeField] private TextMeshProUGUI _textPlayButton;

        private ActiveLevel _currentLevel;

        // Awake is called first
        private void Awake()
        {
            // The lookup is built once in Awake, before the first OnEnable uses it through
            // SetInformationPanel; changes to the inspector array after that are not picked up.
            FormatMechanicsConfigDictionary();
        }

        // Enable is called on activation of game object
        private void OnEnable()
        {
            // The level is cached on every activation because the same popup object is reused for
            // each completed level.
            _currentLevel = Manager<LevelManager>.Instance.CurrentActiveLevel;

            // SetInformationPanel reads _currentLevel, so it must run after the cache line above.
            SetInformationPanel();
            SetPlayerSkin();
            SetRestartHighLight();
            SetPopupStarsInformation();

            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
            {
                // If this is the last bonuslevel, save it directly as completed. That way you won't have to go back 
                // to the selection screen to claim this bonus. You can immediately open the chest.
                if(Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(Manager<LevelManager>.Instance.CurrentWorldNr,
                    _currentLevel.CurrentLevelNr).BonusLevels.Count == _currentLevel.CurrentBonusNr)
                {
                    string key = Manager<LevelManager>.Instance.GetLevelKey(_currentLevel.CurrentLevelNr, _currentLevel.CurrentBonusNr, true);
                    // The chest is only marked while its reward has not been received.
                    if (!Manager<LevelManager>.Instance.GetReceivedBonusLevelChest(key))
                    {
                        Manager<LevelManager>.Instance.SetCanOpenBonusLevelChest(key);
                    }
                }
                _backgroundImage.sprite = _bonusBackgroundSprite;

                _buttonPannelBonus.SetActive(true);
                _buttonPannelNormal.SetActive(false);
            }
            else
            {
                _backgroundImage.sprite = _normalBackgroundSprite;
                _buttonPannelBonus.SetActive(false);
                _buttonPannelNormal.SetActive(true);
            }

            // The login prompt is only scheduled in beta builds and only while the Facebook SDK
            // reports no logged-in user.
            if (AppSettings.IsRunningAsBeta && !Facebook.Unity.FB.IsLoggedIn)
            {
                StartCoroutine(ShowFacebookPopupIfNeeded());
            }
            
        }

        IEnumerator ShowFacebookPopupIfNeeded()
        {
            // Waiting one frame lets the rest of OnEnable and this popup's own setup finish before
            // another popup is opened on top of it.
            yield return null;

            int levelIndex = -1;
            for(int i = 0; i < _levelsToShowFacebookPopup.Length; i++)
            {
                Debug.Log(_levelsToShowFacebookPopup[i]);
                if (_levelsToShowFacebookPopup[i] == _currentLevel.CurrentLevelNr)
                {
                    levelIndex = i;
                }
            }

            if (levelIndex != -1)
            {
                // Clearing the slot to -1 stops the prompt from showing again for this level while
                // this popup instance lives; the array is a field initializer, so a fresh instance
                // starts with all three levels again.
                _levelsToShowFacebookPopup[levelIndex] = -1;
                Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.Facebook,true);
            }
        }
        #region Button delgates
        /// <summary>
        /// When selecting the restart button on one of the completed levels
        /// </summary>
        public void BtnRestartLevel()
        {
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.RestartLevel, null, null, -9999);
            RestartLevel();

        }

        /// <summary>
        /// When selecting the back to levels button from one of the completed levels
        /// </summary>
        public void BtnGoToLevelSelection()
        {
            GoToLevelSelection();
        }

        /// <summary>
        /// When selecting the 'show hints' button from one of the completed levels
        /// </summary>
        public void BtnShowHint()
        {
            ShowHint();
        }
        /// <summary>
        /// When selecting the 'play all' button
        /// </summary>
        public void BtnPlayNextLevel()
        {
            // PlayNextLevel runs only once the ad closes; it unsubscribes itself, so a second tap
            // before the ad closes adds a second handler and the next level would start twice.
            AdvertisingManager.OnVideoOrInterstitialClosed += PlayNextLevel;
            Manager<AdvertisingManager>.Instance.ShowInterstitial();
        }
        #endregion Button delgates
        #region Panel methods

        /// <summary>
        /// Set the correct highlight on the restart button
        /// </summary>
        private void SetRestartHighLight()
        {
            // Fewer than 3 stars highlights the restart button to invite a retry; a full score
            // clears the material so no highlight is shown.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.HudBattery.CurrentStarAmount() < 3)
            { 
                _imgRestartBtnBonus.material = _imgHighLightMaterialBonusLevel;
                _imgRestartBtnNormal.material = _imgHighLightMaterialNormalLevel;
            }
            else
            {
                _imgRestartBtnNormal.material = null;
                _imgRestartBtnBonus.material = null;
            }
        }

        /// <summary>
        /// Set the player skin
        /// </summary>
        private void SetPlayerSkin()
        {
            SkinData skinData = Manager<SkinManager>.Instance.GetCurrentSkin();

            _playerBaseImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.BaseSprite, SkinManager.SpriteResolution.HIRES);
            // SetNativeSize after each sprite swap sizes the image to the new sprite, since skins
            // may use sprites of different sizes.
            _playerBaseImage.SetNativeSize();

            _playerSocketImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.SocketSprite, SkinManager.SpriteResolution.HIRES);
            _playerSocketImage.SetNativeSize();

            _playerEyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.EyeSprite, SkinManager.SpriteResolution.HIRES);
            _playerEyeImage.SetNativeSize();

            Color baseColor;
            Color socketColor;
            Color eyeColor;

            // TryParseHtmlString needs the leading '#', so the stored colours are hex digits
            // without it; on a failed parse the out colour is left at its default, which draws the
            // image fully transparent.
            ColorUtility.TryParseHtmlString("#" + skinData.Skin.BaseColor, out baseColor);
            ColorUtility.TryParseHtmlString("#" + skinData.Skin.SocketColor, out socketColor);
            ColorUtility.TryParseHtmlString("#" + skinData.Skin.EyeColor, out eyeColor);

            _playerBaseImage.color = baseColor;
            _playerSocketImage.color = socketColor;
            _playerEyeImage.color = eyeColor;
        }

        private void FormatMechanicsConfigDictionary()
        {
            _mechanicConfigs = new Dictionary<WorldLevelDefinitionManager.UnlocksMechanic, Sprite>();

            for (int i = 0; i < _mechanics.Length; i++)
            {
                MechanicConfig config = _mechanics[i];
                // Dictionary.Add throws on a duplicate key, so each mechanic type may appear only
                // once in the inspector array; the throw would abort Awake and leave the lookup
                // half filled.
                _mechanicConfigs.Add(config.mechanicType, config.mechanicIcon);
            }
        }

        /// <summary>
        /// Change information on the announcement panel
        /// </summary>
        private void SetInformationPanel()
        {
            // Reset announcment panel attributes
            _newMechanic.SetActive(false); //Make sure prefab of new mechanic isn't active
            _textBox.SetActive(false); // Make sure the text isn't active
            _textInfoBoxPanel.SetActive(false); // de announcement panel moet altijd uit staan

            // Initialize the modalPanel with smallest height
            _modalPanel.sizeDelta = new Vector2(_modalPanel.sizeDelta.x, 529.2f);

            // Get total amount of bonuslevels in this level. if bonus level currentBonus == totalAmount => last level
            int totalAmountOfBonusLevels = Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(Manager<LevelManager>.Instance.CurrentWorldNr, _currentLevel.CurrentLevelNr).BonusLevels.Count;

            Dbug.Log("SetInformationPanel");
            // Set the information panel when the popup comes up.
            // If normal, normal message
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
            {
                // The play button text depends only on the play mode and bonus position, and is
                // set before any early return below so it is always refreshed.
                _textPlayButton.text = "txtPlayNextButtonNormal".GetTranslatedTerm();
            }
            else
            {
                // If bonuslevel, different message
                Dbug.Log("SetBonustrack button info. Total bonus levels: " +totalAmountOfBonusLevels);
                Dbug.Log("Active bonus level: " + _currentLevel.CurrentBonusNr);

                // +----+-------------------+---------------------+-------+-------------+
                // | N	|Bonus				|Text Info panel		|Button	|title restart|
                // +----+-------------------+---------------------+-------+-------------+
                // | 1	|1					|2 new mechanic			|..-/-- |restart 1    |
                // | 2	|1					|Last level             |..    1|restart 2    |
                // +----+-------------------+---------------------+-------+-------------+
                // | 2	|2 of 2				|play next level normal |X      |restart 2-2  |
                // | 3	|1					|2 new mechanic         |..-/-- |restart 3    |
                // | 4	|1					|Last level             |..    1|restart 4    |
                // +----+-------------------+---------------------+-------+-------------+
                // | 4	|2 of 3				|play next bonus        |X      |restart 2-2  |
                // | 4	|3 of 3				|Last level             |XX[X]  |restart 2-3  |
                // | 5  |1                  |2 new mechanic         |..-/-- |restart 5    |
                // | 6	|1					|Last level             |..   1 |restart 6    |
                // +----+-------------------+---------------------+-------+-------------+
                if(_currentLevel.CurrentBonusNr < totalAmountOfBonusLevels) // Current bonuslevel isnt the last level
                {
                    _textPlayButton.text = "txtPlayNextButtonBonus".GetTranslatedTerm();
                }
                else
                {
                    _textPlayButton.text = "txtPlayNextButtonLastBonus".GetTranslatedTerm();
                }
                
            }

            // Message last level, nothing else
            if (Manager<WorldLevelDefinitionManager>.Instance.IsLastLevelOfWorld(1, _currentLevel.CurrentLevelNr))
            {
                _modalPanel.sizeDelta = new Vector2(_modalPanel.sizeDelta.x, 693.1f);
                _titleInfoBox.text = "txtTitleFinish".GetTranslatedTerm();
                _textInfoBox.text = "txtMessageFinish".GetTranslatedTerm();
                _textBox.SetActive(true);
                _textInfoBoxPanel.SetActive(true);
            }
            // 1. If normal level && next level unlocks new mechanic -> Get which mechanic
            else if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal &&
                    !Manager<WorldLevelDefinitionManager>.Instance.IsLastLevelOfWorld(1, _currentLevel.CurrentLevelNr) &&
                     Manager<WorldLevelDefinitionManager>.Instance.GetUnlockMechanic(1, _currentLevel.CurrentLevelNr + 1) != WorldLevelDefinitionManager.UnlocksMechanic.None)
            {
                _textInfoBoxPanel.SetActive(true);
                _newMechanic.SetActive(true);
                SetCorrectMechanicInfo(Manager<WorldLevelDefinitionManager>.Instance.GetUnlockMechanic(1,_currentLevel.CurrentLevelNr + 1));
                _modalPanel.sizeDelta = new Vector2(_modalPanel.sizeDelta.x, 693.1f);
            }
            // 2. Elif bonus level && last bonuslevel -> congrats you've complete all bonuslevels text
            else if ((Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus) &&
                  totalAmountOfBonusLevels <= _currentLevel.CurrentBonusNr)
            {
                _modalPanel.sizeDelta = new Vector2(_modalPanel.sizeDelta.x, 693.1f);
                _titleInfoBox.text = "txtTitleFinishBonus".GetTranslatedTerm();
                _textInfoBox.text = "txtMessageFinishBonus".GetTranslatedTerm();
                _textBox.SetActive(true);
                _textInfoBoxPanel.SetActive(true);
            }

            // 3. Else level specific quote
            else
            {
                // Select quote
                string quoteTerm;
                // Select quote
                if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
                {
                    // 3.A Select bonuslevel specific quote
                    quoteTerm = Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(1,_currentLevel.CurrentLevelNr).BonusLevels[_currentLevel.CurrentBonusNr].TermInfo;
                }
                else // If normal play mode
                {
                    // 3.C Select level specific quote from next normal level
                    quoteTerm = Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(1, _currentLevel.CurrentLevelNr + 1).TermInfo;
                }

                // With no quote term the panel stays hidden at the short height and the remaining
                // setup is skipped.
                if (string.IsNullOrWhiteSpace(quoteTerm))
                {
                    return;
                }
                // Actually show the quote on the panel
                LocalizationResult localizationResult = quoteTerm.ToUpper().Contains("RANDOM") ? I2LocalizationExtension.GetNextRandomLocalizedQuoteGeneral() : I2LocalizationExtension.GetTranslatedTermCategoryIndependent(quoteTerm, I2LocalizationExtension.TextCase.AsIs);
                // An empty translation leaves the panel hidden instead of showing a header with no
                // text.
                if (localizationResult == null || string.IsNullOrWhiteSpace(localizationResult.TranslatedTerm))
                {
                    return;
                }

                // Then need to check which priority if available
                string headerTextTerm = "";
                // Header priority: a level-specific quote category first, then a resolved term
                // containing "PLAYALL", else the general header.
                if (quoteTerm != null && I2LocalizationExtension.GetCategoryOfTerm(quoteTerm) == "QUOTESLEVELSPECIFIC")
                {
                    // 1. level specific
                    headerTextTerm = "txtQuoteHeaderLevelSpecificNextLevel".GetTranslatedTerm();
                }
                else if (localizationResult.Term.ToUpper().Contains("PLAYALL"))
                {
                    // 2. play all quote
                    headerTextTerm = "txtQuotePlayAll".GetTranslatedTerm();
                }
                else
                {
                    // 3. normal
                    headerTextTerm = "txtQuoteHeaderGeneral".GetTranslatedTerm();
                }
                // Title set to the info panel
                _textInfoBox.text = localizationResult.TranslatedTerm;
                _titleInfoBox.text = headerTextTerm;

                // Enlarge panel size
                _modalPanel.sizeDelta = new Vector2(_modalPanel.sizeDelta.x, 693.1f);

                _textInfoBoxPanel.SetActive(true);
                _textBox.SetActive(true);
            }
        }
        #endregion Panel methods


        /// <summary>
        /// Set the amount of stars the popup will say is averaged
        /// </summary>
        public void SetPopupStarsInformation()
        {
            if(_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
            {
                // Set correct level nr to text
                _levelNrText.text = "txtLevel".GetTranslatedTerm() + " " + _currentLevel.CurrentLevelNr;

                _holderBags.SetActive(false);
                _holderStars.SetActive(true);

                // Set stars
                for (int i = 0; i < _stars.Length; i++)
                {
                    // Star i is shown when the star count is at least i + 1; with 2 stars, indices
                    // 0 and 1 are shown and 2 is hidden. A count of 0 hides them all.
                    _stars[i].SetActive((Manager<LevelManager>.Instance.CurrentActiveLevel.HudBattery.CurrentStarAmount() - 1) >= i);
                }
            }
            else
            {
                _levelNrText.text = "txtBonusLevel".GetTranslatedTerm() + " " + _currentLevel.CurrentLevelNr + "-" + _currentLevel.CurrentBonusNr;

                _holderBags.SetActive(true);
                _holderStars.SetActive(false);

                // Set stars
                for (int i = 0; i < _bags.Length; i++)
                {
                    // Same rule as the stars, applied to the bonus bags.
                    _bags[i].SetActive((Manager<LevelManager>.Instance.CurrentActiveLevel.HudBattery.CurrentStarAmount() - 1) >= i);
                }
            }
        }

        #region Button clicks
        /// <summary>
        /// Restart the level
        /// </summary>
        private void RestartLevel()
        {
            // First hide this popup
            Manager<MenuManager>.Instance.GoBackInScreenFlow();

            if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
            {
                //Make sure that if we are playing last bonuslevel of a level this isnt started.
                if (Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(Manager<LevelManager>.Instance.CurrentWorldNr, _currentLevel.CurrentLevelNr).BonusLevels.Count > _currentLevel.CurrentBonusNr)
                {
                    // Force the level to update
                    Manager<MenuManager>.Instance.LevelSelectionScreen.ForceUpdateLevelSelectionBonusLevels(
                    _currentLevel.CurrentLevelNr, Manager<LevelManager>.Instance.StartedBonusLevelNr, _currentLevel.CurrentBonusNr + 1,
                    setPlayerOnLatestLevel: false
                    );
                }
                else // last bonuslevel completed go back to a popup
                {
                    Manager<LevelManager>.Instance.GoBackToLevelSelectionFromLevel(_currentLevel.CurrentBonusNr, _currentLevel.CurrentLevelNr,
                        Manager<LevelManager>.Instance.CurrentActiveLevelIsRestarted);
                }
            }
            else
            {
                // Force the level selection to update
                Manager<MenuManager>.Instance.LevelSelectionScreen.ForceUpdateLevelSelectionNormalLevels(
                    Manager<LevelManager>.Instance.StartedLevelNr, _currentLevel.CurrentLevelNr + 1,
                    setPlayerOnLatestLevel: false
                    );
            }

            // Get correct level region
            Manager<MenuManager>.Instance.LevelSelectionScreen.GetLevelRegionNr(_currentLevel.CurrentLevelNr);

            // restart the same level
            if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
            {
                // The second argument is true only when the level is below the highest unlocked
                // level, i.e. it was already beaten before.
                Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Normal, _currentLevel.CurrentLevelNr < UserDataManager.MaximumUnlockedLevel, _currentLevel.LevelName, false);
            }
            else
            {
                string levelBonusKey = Manager<LevelManager>.Instance.GetLevelKey(_currentLevel.CurrentLevelNr, _currentLevel.CurrentBonusNr, true);
                Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Bonus, Manager<LevelManager>.Instance.GetCompletedBonusLevel(levelBonusKey), _currentLevel.LevelName, false);
            }
        }

        /// <summary>
        /// Go to the level selection screen
        /// </summary>
        private void GoToLevelSelection(bool showPromo = true)
        {
            // Show level selection
            Manager<MenuManager>.Instance.ShowScreen(Extensions.ScreenType.LevelSelection);
            // Restart this level. doesnt count as a new start
            Manager<LevelManager>.Instance.GoBackToLevelSelectionFromLevel(_currentLevel.CurrentBonusNr, _currentLevel.CurrentLevelNr,
                        Manager<LevelManager>.Instance.CurrentActiveLevelIsRestarted);

            // Passing false suppresses the promo, used when the player must still play this
            // level's bonus levels.
            if (showPromo)
            {
                // Show promo you can disable ads if requirements are met
                if (Manager<MenuManager>.Instance.CanShowPromoPopUp())
                {
                    Manager<MenuManager>.Instance.ShowPromoPopup(Extensions.PromoMomentType.CompleteLevel);
                }
            }
        }

        /// <summary>
        /// Show the hint of this level
        /// </summary>
        private void ShowHint()
        {
            // Force the level selection to update
            if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
            {
                if (Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(Manager<LevelManager>.Instance.CurrentWorldNr, _currentLevel.CurrentLevelNr).BonusLevels.Count > _currentLevel.CurrentBonusNr)
                {
                    // Force the level to update
                    Manager<MenuManager>.Instance.LevelSelectionScreen.ForceUpdateLevelSelectionBonusLevels(
                    _currentLevel.CurrentLevelNr, Manager<LevelManager>.Instance.StartedBonusLevelNr, _currentLevel.CurrentBonusNr + 1,
                    setPlayerOnLatestLevel: false
                    );
                }
                else // last bonuslevel completed go back to a popup
                {
                    Manager<LevelManager>.Instance.GoBackToLevelSelectionFromLevel(_currentLevel.CurrentBonusNr, _currentLevel.CurrentLevelNr,
                        Manager<LevelManager>.Instance.CurrentActiveLevelIsRestarted);
                }
            }
            else
            {
                // Force the level selection to update
                Manager<MenuManager>.Instance.LevelSelectionScreen.ForceUpdateLevelSelectionNormalLevels(
                    Manager<LevelManager>.Instance.StartedLevelNr, _currentLevel.CurrentLevelNr + 1,
                    setPlayerOnLatestLevel: false
                    );
            }

            // First get correct level region, to set the hints correctly
            Manager<MenuManager>.Instance.LevelSelectionScreen.GetLevelRegionNr(_currentLevel.CurrentLevelNr);

            // Show solution
            if (Manager<HintManager>.Instance.IsHintAlreadyUsed(_currentLevel.CurrentLevelNr, _currentLevel.CurrentBonusNr))
            {
                // Restart this level, but show the hints this time
                if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
                {
                    Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Hint, _currentLevel.CurrentLevelNr < UserDataManager.MaximumUnlockedLevel, _currentLevel.LevelName, false); // only if last accessible level
                }
                else
                {
                    string levelBonusKey = Manager<LevelManager>.Instance.GetLevelKey(_currentLevel.CurrentLevelNr, _currentLevel.CurrentBonusNr, true);
                    Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Hint, Manager<LevelManager>.Instance.GetCompletedBonusLevel(levelBonusKey), _currentLevel.LevelName, true);
                }
            }
            else
            {
                OpenShowSolutionPopup();
            }
        }

        /// <summary>
        /// Open the 'show solution' popup for the current level
        /// </summary>
        private void OpenShowSolutionPopup()
        {
            // Show popup
            Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.CoinOrReward, true);

            // The region number must be read before any restart changes the current level state.
            int regionNr = Manager<MenuManager>.Instance.LevelSelectionScreen.GetLevelRegionNr(_currentLevel.CurrentLevelNr); // IMPORTANT: needs to be done before restart

            // Get a reference to pop script
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().SetCorrectValues(_currentLevel.CurrentLevelNr,
                                                                                                                _currentLevel.CurrentBonusNr,
                                                                                                                regionNr);
        }

        // Launch next level
        private void PlayNextLevel()
        {
            Debug.Log("current play mode: " + _currentLevel.CurrentPlayMode);
            // Unsubscribing first keeps this handler from firing again on a later ad closing,
            // which would start a level from a popup that is no longer current.
            AdvertisingManager.OnVideoOrInterstitialClosed -= PlayNextLevel;
            
            // If this is the last bonuslevel
            if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
            {
                //Make sure that if we are playing last bonuslevel of a level this isnt started.
                if (Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(Manager<LevelManager>.Instance.CurrentWorldNr, _currentLevel.CurrentLevelNr).BonusLevels.Count > _currentLevel.CurrentBonusNr)
                {
                    // Force the level to update
                    Manager<MenuManager>.Instance.LevelSelectionScreen.ForceUpdateLevelSelectionBonusLevels(
                    _currentLevel.CurrentLevelNr, Manager<LevelManager>.Instance.StartedBonusLevelNr, _currentLevel.CurrentBonusNr + 1, true
                    );

                    // Start the next level
                    Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Bonus, 
                        false,
                        Manager<WorldLevelDefinitionManager>.Instance.GetBonusDefinitionData(1,
                        _currentLevel.CurrentLevelNr, _currentLevel.CurrentBonusNr + 1).Name, true); // next bonuslevel of this level     
                }
                else // last bonuslevel completed go back to a popup
                {
                    // Check if you didnt play the last level already and now again go back from bonuslevel to the levelselection
                    if(Manager<WorldLevelDefinitionManager>.Instance.GetLevelsFromWorld(1).Count == _currentLevel.CurrentLevelNr)
                    {
                        // Then Only go back to the level selection screen. Dont go to an empty level
                        GoToLevelSelection(true);
                    }
                    else // Normal situation. Last bonus level that is not the last level overall
                    {
                        // Force the level to update this level
                        Manager<MenuManager>.Instance.LevelSelectionScreen.ForceUpdateLevelSelectionBonusLevels(
                        _currentLevel.CurrentLevelNr, Manager<LevelManager>.Instance.StartedBonusLevelNr, _currentLevel.CurrentBonusNr, true
                        );  
                        // When we dont directly play the next normal level, AND the last bonuslevel is completed the next normal level will be unlocked, but we have to manually click on this.
                        Manager<MenuManager>.Instance.LevelSelectionScreen.ForceUpdateLevelSelectionNormalLevels(
                        Manager<LevelManager>.Instance.StartedLevelNr, _currentLevel.CurrentLevelNr + 1, true
                        );  // next normal level
                        
                        // Start playing the next level
                        Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Normal, false, 
                            Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(1,
                            _currentLevel.CurrentLevelNr + 1).Name, false); // this works because the ID (name) is also the name in the worldleveldefmanager (1 on 1 corresponds -> static)
                    }
                }
            }
            else
            {

                if (Manager<WorldLevelDefinitionManager>.Instance.IsLastLevelOfWorld(1, _currentLevel.CurrentLevelNr))
                {
                    // Then Only go back to the level selection screen. Dont go to an empty level
                    GoToLevelSelection(true);
                }
                else
                {
                    // If this is not the last level
                    // Has the current level next bonuslevels
                    if(Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(Manager<LevelManager>.Instance.CurrentWorldNr, _currentLevel.CurrentLevelNr).BonusLevels.Count > 0)
                    {
                        // Then we now only go back to the levelSelectionscreen because now we need to wait until we play all the bonuslevels
                        GoToLevelSelection(false);
                    }
                    else
                    {
                        // The selection screen is updated to the next level before starting it, so
                        // returning later shows it unlocked.
                        Manager<MenuManager>.Instance.LevelSelectionScreen.ForceUpdateLevelSelectionNormalLevels(
                        Manager<LevelManager>.Instance.StartedLevelNr, _currentLevel.CurrentLevelNr + 1, true
                        );  // next normal level

                        Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Normal, false, 
                            Manager<WorldLevelDefinitionManager>.Instance.GetLevelDefinitionData(1, 
                            _currentLevel.CurrentLevelNr + 1).Name, false); // this works because the ID (name) is also the name in the worldleveldefmanager (1 on 1 corresponds -> static)
                    }
                }
            }
        }

        #endregion Button clicks
        /// <summary>
        /// Set the correct informative message about the mechanic you will unlock next level (Only when finishing normal level)
        /// </summary>
        /// <param name="type"></param>
        private void SetCorrectMechanicInfo(WorldLevelDefinitionManager.UnlocksMechanic type)
        {
            // Showing the mechanic view hides the quote text box; both share the info panel.
            _newMechanic.SetActive(true);
            _textBox.SetActive(false);
            string nameOfIcon = "";

            switch (type)
            {
                case WorldLevelDefinitionManager.UnlocksMechanic.None:
                    // None falls through with an empty name, and the icon lookup below will then
                    // throw unless None has an icon configured.
                    Debug.LogWarning("Switch of unlock mechanic, shouldn't be able to come here. There isn't a mechanic set to unlock");
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Door:
                    nameOfIcon = NAME_ICON_DOOR;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Key:
                    nameOfIcon = NAME_ICON_KEY;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Switch:
                    nameOfIcon = NAME_ICON_SWITCH;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Button:
                    nameOfIcon = NAME_ICON_BUTTON;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.ButtonTimed:
                    nameOfIcon = NAME_ICON_BUTTONTIMED;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Drain:
                    nameOfIcon = NAME_ICON_DRAIN;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Bridge:
                    nameOfIcon = NAME_ICON_BRIDGE;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Battery:
                    nameOfIcon = NAME_ICON_BATTERY;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Spike:
                    nameOfIcon = NAME_ICON_SPIKE;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Ice:
                    nameOfIcon = NAME_ICON_ICE;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Stop:
                    nameOfIcon = NAME_ICON_STOP;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.MoveBox:
                    nameOfIcon = NAME_ICON_MOVEBOX;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.PressurePlate:
                    nameOfIcon = NAME_ICON_PRESSUREPLATE;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.ExplodingBox:
                    nameOfIcon = NAME_ICON_EXPLOSINGBOX;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Enemy:
                    nameOfIcon = NAME_ICON_ENEMY;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Turret:
                    nameOfIcon = NAME_ICON_TURRET;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Number:
                    nameOfIcon = NAME_ICON_NUMBER;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Portal:
                    nameOfIcon = NAME_ICON_PORTAL;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Rotator:
                    nameOfIcon = NAME_ICON_ROTATOR;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Direction:
                    nameOfIcon = NAME_ICON_DIRECTION;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Break:
                    nameOfIcon = NAME_ICON_BREAK;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Pacman:
                    nameOfIcon = NAME_ICON_PACMAN;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.Ice2:
                    nameOfIcon = NAME_ICON_ICE2;
                    break;
                case WorldLevelDefinitionManager.UnlocksMechanic.MultipleExit:
                    nameOfIcon = NAME_ICON_EXIT2;
                    break;
                default:
                    Debug.LogWarning("THE MECHANIC ISN'T IMPLEMENTED FOR SPAWNING");
                    break;
            }
            _textMechanic.text = nameOfIcon;
            // The indexer throws KeyNotFoundException if the inspector array has no entry for this
            // mechanic, including None, so every mechanic a level can unlock needs a configured
            // icon.
            _iconMechanic.sprite = _mechanicConfigs[type];
            _iconMechanic.SetNativeSize();

        }
    }
}
