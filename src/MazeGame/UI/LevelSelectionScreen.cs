/*
 * Runs the level selection map for one world. On enable it builds the world's level buttons once
 * through the builder and reads the saved "level,bonus" position string. It then parents the
 * avatar to that button and scrolls the map to it. A button click goes through
 * BtnLevelSelectLevel, then LoadLevel, then CanButtonStartThisLevel. If access is allowed,
 * LoadLevel saves the new position and either opens the start popup or picks an avatar movement.
 * When a level ends, LevelManager's return event drives UpdateLevelSelectionAfterFinishLevel,
 * which marks buttons finished or skipped and animates the path to the next button or chest. The
 * shared state is _levelButtons, where index i is level i+1, CurrentPlayerLevelButtonIndex and
 * _lastBonusLevel; ClearLevelSelection empties them so the next enable rebuilds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using General.Extensions;
using General.Util;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class LevelSelectionScreen : ScreenBase
    {
        /// <summary>
        /// Scroll seconds per unit of normalized scroll distance: a jump from 0.2 to 0.7 lasts 0.5
        /// * 7 = 3.5 seconds.
        /// </summary>
        private const float ANIMATION_TIME_MULTIPLIER = 7f;

        /// <summary>
        /// Unity tags compared exactly against the tags of direct children by the lookup helpers
        /// below, to find a level button's image, its bonus buttons, its chest and its glow.
        /// </summary>
        private const string TAG_BTN_IMG = "LsBtnImg";
        private const string TAG_BTN_TXT = "LsBtnTxt";
        private const string TAG_BTN_BONUS = "LsBonusBtn";
        private const string TAG_CHEST = "LsChest";
        private const string TAG_IMG_GLOW = "LsGlowButton";
        private const string TAG_NORMAL_TRACK = "LsNormalTrack";

        private const int CHANGE_BACKGROUND_PER_X_LEVELS = 15;

        private const float PARALLAX_MULTIPLIER = 0.5f;
        private const float BACKGROUND_ANIMATION_DELAY_MULTIPLIER = 2f;

        [SerializeField] private List<LevelSelectionFacebookFriendPanel> _facebookFriends =
            new List<LevelSelectionFacebookFriendPanel>();

        /// <summary>
        /// Filled in OnEnable with the track objects next to the level buttons' parent and with the
        /// background regions, and destroyed in ClearLevelSelection, so a rebuild does not stack a
        /// second map on the old one.
        /// </summary>
        private List<GameObject> _itemsToDestroy = new List<GameObject>();
        /// <summary>
        /// Index i holds the button of level i + 1, which is why 1-based level numbers are always
        /// reduced by one before indexing; an empty list tells OnEnable to build the world.
        /// </summary>
        private List<GameObject> _levelButtons = new List<GameObject>();
        /// <summary>
        /// Destroyed and emptied together with the level buttons in ClearLevelSelection.
        /// </summary>
        private List<GameObject> _currentBonusParentButtons = new List<GameObject>();

        /// <summary>
        /// 1-based number of the bonus level the avatar stands on, or -1 while it stands on a
        /// normal level button; read from the second field of the saved position string.
        /// </summary>
        private int _lastBonusLevel = -1;

        [SerializeField] [Header("PlayerCustomization")]
        private Image _baseImage;

        [SerializeField] private Image _socketImage;
        [SerializeField] private Image _eyeImage;
        [SerializeField] private LevelSelectionBuilder _levelSelectionBuilder;

        [SerializeField] [Header("Background")] private GameObject _backgroundItemPrefab;
        [SerializeField] private GameObject _backgroundContentPrefab;
        [SerializeField] private GameObject _backgroundPrefab;
        [SerializeField] private GameObject _commingSoonPrefab;
        [SerializeField] private ScrollRect _backgroundScrollRect;
        [SerializeField] private RectTransform _backgroundScrollRectContent;
        [SerializeField] private Sprite[] _backgroundBottom;

        [SerializeField] [Header("ScrollRectInfo")]
        private ScrollRect _buttonScrollRect;

        [SerializeField] private RectTransform _buttonScrollRectContent;
        [SerializeField] private GameObject _playerObject;
        [SerializeField] private GameObject _startLocation;
        [SerializeField] private Color _textColorEnabled;
        [SerializeField] private Color _textColorDisabled;
        [SerializeField] private GameObject _linePrefab;

        [SerializeField] private GameObject _rewardRoCoinPrefab;
        [SerializeField] private GameObject _rewardBatteryPrefab;
        [SerializeField] private GameObject _unlockMechanicPrefab;
        [SerializeField] private Sprite _imgAlreadyDoneLevel;
        [SerializeField] private Sprite _imgToDoLevel;
        [SerializeField] private Sprite _imgBtnSkipped;
        [SerializeField] private Sprite _imgBtnDone;

        [SerializeField] private GameObject _particleNewestLevel;

        [SerializeField] [Header("Bonus level")] private GameObject _bonusButtonPrefab;
        [SerializeField] private RectTransform _bonusLevelXPosition;
        [SerializeField] private GameObject _bonusStartLinePrefab;
        [SerializeField] private GameObject _bonusStraightLinePrefab;
        [SerializeField] private GameObject _chestPrefab;
        [SerializeField] private GameObject _bonusWarningPrefab;
        [SerializeField] private GameObject _bonusExtraWaypoint;
        [SerializeField] private Sprite _chestOpened;
        [SerializeField] private Sprite _chestClosed;
        [SerializeField] private Sprite _imgBonusLevelDone;
        [SerializeField] private Sprite _imgBonusLevelToDo;

        [SerializeField] private MechanicTooltipBuilder _tooltipBuilder;

        [SerializeField] [Header("Facebook")] private GameObject _facebookFriendPrefab;

        [SerializeField] private GameObject _facebookLogInPnl;
        [SerializeField] private GameObject _facebookLogOutPnl;

        [SerializeField] [Header("Other")] private GameObject _pnlAnalyticsTurnedOff;

        private GameObject _lastButtonChest;
        private GameObject _lastChest;
        /// <summary>
        /// Copied from LevelManager on every enable; the last three fields keep the last accepted
        /// click so ShowStartLevelPopup can pass them on.
        /// </summary>
        private int _currentWorld;
        private int _currentLevelNr;
        private int _currentBonusNr;
        private int _currentRegion;

        /// <summary>
        /// Lets the movement speed be measured only on the first enable of this component, when the
        /// first two buttons have just been placed.
        /// </summary>
        private bool _firstTimeStartUp = true;

        /// <summary>
        /// True while a scroll tween runs; BtnLevelSelectLevel ignores clicks while it is set.
        /// </summary>
        public bool PlayerIsMoving { get; set; }

        /// <summary>
        /// The level button, bonus button or start location that the avatar is parented to.
        /// </summary>
        public GameObject CurrentPlayerPositionButton { get; set; }

        /// <summary>
        /// Zero-based index into _levelButtons; -1 means the avatar is at the start location (saved
        /// level 0). LoadLevel compares it with the clicked level to choose the movement.
        /// </summary>
        public int CurrentPlayerLevelButtonIndex { get; set; }

        /// <summary>
        /// Set once by CalculatePlayerMovementSpeed from the spacing of the first two level
        /// buttons.
        /// </summary>
        public float playerMovementSpeed { get; private set; }

        public delegate void OnFinishScrollRectFocusOnTargetLevel();

        /// <summary>
        /// Raised only when an animated focus scroll completes, never after the instant scroll done
        /// on enable.
        /// </summary>
        public event OnFinishScrollRectFocusOnTargetLevel OnFinishScrollRectFocusOnTargetLevelAnimation;

        // Use this for initialization
        public void Start()
        {
            // Subscribed in Start rather than OnEnable, so each handler is attached once and not
            // again each time the screen is shown.
            Manager<LevelManager>.Instance.OnReturnToLevelSelectionFromEndLevel += UpdateLevelSelectionAfterFinishLevel;
            Manager<FacebookManager>.Instance.OnFacebookLoggedInEvent += ToggleFacebookLogIn;
        }

        private void ToggleFacebookLogIn(bool loggedIn)
        {
            // Exactly one of the two panels is visible: the log-in panel while logged out, the
            // log-out panel while logged in.
            _facebookLogInPnl.SetActive(!loggedIn);
            _facebookLogOutPnl.SetActive(loggedIn);
        }

        public void OnEnable()
        {
            _pnlAnalyticsTurnedOff.SetActive(!AnalyticsHandler.IsAnalyticsTurnedOn);

            _tooltipBuilder.Initialize();

            _currentWorld = Manager<LevelManager>.Instance.CurrentWorldNr;
            Debug.Log("current world: " + _currentWorld);
            // The saved value has the form "level,bonus": "5,2" gives button index 4 with bonus 2,
            // "5,-1" gives index 4 on the normal button, and "0,-1" gives index -1, the start
            // location.
            string[] pos = UserDataManager.PlayerCurrentLevelNumber.Split(','); //string split, not Regex
            CurrentPlayerLevelButtonIndex = int.Parse(pos[0]) - 1;

            _lastBonusLevel = int.Parse(pos[1]);

            // Building happens only on the first enable or after ClearLevelSelection has emptied
            // the list; otherwise the existing buttons are reused as they are.
            if (_levelButtons.Count == 0)
            {
                _levelButtons = _levelSelectionBuilder.Build(_currentWorld, this);
                // The tracks with the barrier after them, and the region bands behind them, are
                // kept so that ClearLevelSelection destroys them with the buttons.
                foreach (Transform item in _levelButtons[0].transform.parent.parent)
                {
                    _itemsToDestroy.Add(item.gameObject);
                }

                foreach (Transform region in _backgroundScrollRectContent)
                {
                    _itemsToDestroy.Add(region.gameObject);
                }
            }


            // A negative index has no button, so the avatar is placed on the start location
            // instead.
            if (CurrentPlayerLevelButtonIndex >= 0)
            {
                GameObject current = _levelButtons[CurrentPlayerLevelButtonIndex];

                if (_lastBonusLevel == -1)
                {
                    CurrentPlayerPositionButton = current;
                }
                else
                {
                    // Bonus buttons are tagged direct children of their level button, in sibling
                    // order, so the 1-based _lastBonusLevel 2 picks element 1.
                    List<GameObject> bonusButtons = Utility.GetChildObjectsWithTag(TAG_BTN_BONUS, current);
                    CurrentPlayerPositionButton = bonusButtons[_lastBonusLevel - 1];
                }
            }
            else
            {
                CurrentPlayerPositionButton = _startLocation;
            }

            // The avatar takes the button's world position and is reparented so it scrolls with
            // the content; making it the last sibling draws it above the button.
            _playerObject.transform.position = CurrentPlayerPositionButton.transform.position;
            _playerObject.transform.SetParent(CurrentPlayerPositionButton.transform);
            _playerObject.transform.SetAsLastSibling();
            
            // This scroll is not animated (duration 0), but its completion callback still clears
            // PlayerIsMoving and starts the avatar's jump.
            AnimateScrollRectVerticalPositionToTargetLevel
                (CurrentPlayerPositionButton.GetComponent<RectTransform>(), false);

            if (_firstTimeStartUp)
            {
                // Needs at least two level buttons, because it reads indexes 0 and 1.
                CalculatePlayerMovementSpeed();
                _firstTimeStartUp = false;
            }

            ShowCurrentPlayer();
        }

        public void OnDisable()
        {
        }

        private void CalculatePlayerMovementSpeed()
        {
            // The distance is measured in world space between the first two buttons.
            float distance = Vector2.Distance(_levelButtons[0].transform.position, _levelButtons[1].transform.position);

            // The speed is inversely proportional to button spacing: a distance of 1.5 gives 0.3 /
            // 1.5 = 0.2, and wider spacing gives a smaller value.
            playerMovementSpeed = 0.3f / (distance);
        }

        public GameObject GetLevelButton(int index)
        {
            // Takes a zero-based index; an index outside the built buttons throws.
            return _levelButtons[index];
        }

        public void BtnOpenLevelEditor()
        {
            // Additive loading keeps this scene and its state loaded underneath the editor scene.
            SceneManager.LoadScene("LevelEditor", LoadSceneMode.Additive);
        }

        /// <summary>
        /// Lets the user choose a level nr where it wants to play from instead of
        /// starting from level 1
        /// </summary>
        public void BtnTestLevelShowPopUp()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.TestLevel, true);
        }

        public void BtnTestWorldShowPopUp()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.TestWorld, true);
        }

        public void SetBackgroundPosition(Vector2 value)
        {
            // The incoming value is ignored; the background copies the button scroll rect's
            // normalized vertical position, so both layers stay aligned as the buttons scroll.
            _backgroundScrollRect.verticalNormalizedPosition = _buttonScrollRect.verticalNormalizedPosition;
        }


        public int GetLevelRegionNr(int levelNr)
        {
            // Takes a 1-based level number and reads the region stored on that level's button
            // component.
            return _levelButtons[levelNr - 1].GetComponent<LevelSelectionLevelButton>().RegionNr;
        }


        private void ShowCurrentPlayer()
        {
            // The avatar is drawn as three stacked images (base, socket, eye), each given the
            // current skin's mid-resolution sprite, its native size and its own tint.
            SkinData skinData = Manager<SkinManager>.Instance.GetCurrentSkin();

            _baseImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.BaseSprite,
                SkinManager.SpriteResolution.MIDRES);
            _baseImage.SetNativeSize();
            _socketImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.SocketSprite,
                SkinManager.SpriteResolution.MIDRES);
            _socketImage.SetNativeSize();
            _eyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.EyeSprite,
                SkinManager.SpriteResolution.MIDRES);
            _eyeImage.SetNativeSize();
            _eyeImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // Skin colors are stored as hex digits without '#', so the prefix is added before
            // Unity's HTML color parser reads them.
            ColorUtility.TryParseHtmlString("#" + skinData.Skin.BaseColor, out Color baseColor);
            ColorUtility.TryParseHtmlString("#" + skinData.Skin.SocketColor, out Color socketColor);
            ColorUtility.TryParseHtmlString("#" + skinData.Skin.EyeColor, out Color eyeColor);

            _baseImage.color = baseColor;
            _socketImage.color = socketColor;
            _eyeImage.color = eyeColor;
        }

        /// <summary>
        /// This method loops over the levelselection buttons and sets the correct activacted
        /// unlocked, finished and skipped states for the levelselection buttons
        /// This method is used when the world is started.
        /// Or when the player comes back from the leveleditor
        /// </summary>
        public void ForceUpdateLevelSelectionNormalLevels(int startLevelNr, int lastLevelNr, bool setPlayerOnLatestLevel)
        {
            // The range is 1-based and inclusive. With a maximum unlocked level of 5 and the range
            // 1 to 7, levels 1 to 4 are finished, level 5 is unlocked, and levels 6 and 7 are left
            // as they are.
            for (int i = startLevelNr; i <= lastLevelNr; i++)
            {
                if (i < UserDataManager.MaximumUnlockedLevel)
                {
                    // Skipped and played levels both end as finished; the only difference is that
                    // a skipped level's skip flag is removed here.
                    if (Manager<LevelManager>.Instance.GetSkippedLevel(i))
                    {
                        _levelButtons[i - 1].GetComponent<LevelSelectionLevelButton>().Finish();
                        Manager<LevelManager>.Instance.RemoveSkippedLevel(i);
                    }
                    else
                    {
                        _levelButtons[i - 1].GetComponent<LevelSelectionLevelButton>().Finish();
                    }
                }
                else if (i == UserDataManager.MaximumUnlockedLevel)
                {
                    _levelButtons[i - 1].GetComponent<LevelSelectionLevelButton>().Unlock(0);
                }
            }

            // The path is redrawn after every button state has been set, so it reflects the new
            // states.
            _levelSelectionBuilder.SetPath(_levelButtons, true);

            // The avatar position is saved as the last level in the range on its normal button,
            // and only when the caller asks for it; the avatar moves visually on the next enable.
            string userData = $"{lastLevelNr},{-1}";

            if (setPlayerOnLatestLevel)
            {
                UserDataManager.PlayerCurrentLevelNumber = userData;
            }
        }

        public void ForceUpdateLevelSelectionBonusLevels(int parentLevelNr, int startLevelNr, int lastLevelNr,
            bool setPlayerOnLatestLevel)
        {
            // The bonus buttons of the 1-based parent level, in sibling order; startLevelNr and
            // lastLevelNr are 1-based bonus numbers into this list.
            List<GameObject> bonusLevelChildren =
                Utility.GetChildObjectsWithTag(TAG_BTN_BONUS, _levelButtons[parentLevelNr - 1]);

            for (int i = startLevelNr; i <= lastLevelNr; i++)
            {
                string tempLevelKey = Manager<LevelManager>.Instance.GetLevelKey(parentLevelNr, i, true);

                // A completed bonus level gets its path enabled and is marked finished; any other
                // bonus in the range is only unlocked.
                if (Manager<LevelManager>.Instance.GetCompletedBonusLevel(tempLevelKey))
                {
                    bonusLevelChildren[i - 1].GetComponent<LevelSelectionBonusLevelButton>().EnablePath();
                    bonusLevelChildren[i - 1].GetComponent<LevelSelectionBonusLevelButton>().Finish();
                }
                else
                {
                    bonusLevelChildren[i - 1].GetComponent<LevelSelectionBonusLevelButton>().Unlock(0);
                }
            }

            _levelSelectionBuilder.SetPath(_levelButtons, true);

            // When requested, the saved position becomes the parent level with the last bonus in
            // the range, for example "4,3".
            string userData = $"{parentLevelNr},{lastLevelNr}";

            if (setPlayerOnLatestLevel)
            {
                UserDataManager.PlayerCurrentLevelNumber = userData;
            }
        }

        public void ForcePositionPlayerToLastUnlockedLevel()
        {
            // Only the saved string changes, to the maximum unlocked level on its normal button;
            // OnEnable applies it to the avatar later.
            int nr = UserDataManager.MaximumUnlockedLevel;
            UserDataManager.PlayerCurrentLevelNumber = $"{nr},{-1}";
        }

        /// <summary>
        /// Updates the level selection depending on the finished leveltype brought some required rewards
        /// If the user restarts a level for example nothing will happen since the user has got the required rewards
        /// </summary>
        /// <param name="numberBonusLevel"></param>
        /// <param name="numberNormalLevel"></param>
        /// <param name="levelWasRestarted"></param>
        public void UpdateLevelSelectionAfterFinishLevel(int numberBonusLevel, int numberNormalLevel,
            bool levelWasRestarted)
        {
            // A bonus number of -1 means a normal level was finished. Otherwise, numberNormalLevel
            // is the parent level of the finished bonus level.
            if (numberBonusLevel == -1)
            {
                // When both numbers are -1, nothing was finished, and the only change is unlocking
                // the first level button.
                if (numberNormalLevel == -1)
                {
                    _levelButtons[0].GetComponent<LevelSelectionNormalLevelButton>().Unlock(0);
                    return;
                }
                else
                {
                    // A replayed level is marked finished and its skip flag is removed, with no
                    // path animation and no tutorial.
                    if (levelWasRestarted)
                    {
                        LevelSelectionLevelButton lsButton =
                            _levelButtons[numberNormalLevel - 1].GetComponent<LevelSelectionLevelButton>();

                        if (Manager<LevelManager>.Instance.GetSkippedLevel(numberNormalLevel))
                        {
                            Manager<LevelManager>.Instance.RemoveSkippedLevel(numberNormalLevel);
                            lsButton.Finish();
                        }
                        else
                        {
                            lsButton.Finish();
                        }

                        return;
                    }
                    else
                    {
                        LevelSelectionNormalLevelButton lsButton =
                            _levelButtons[numberNormalLevel - 1].GetComponent<LevelSelectionNormalLevelButton>();

                        // On a skip the button shows the skipped state, but the path still opens
                        // to the next button, so a skipped level unlocks its successor like a
                        // finished one.
                        if (Manager<LevelManager>.Instance.GetSkippedLevel(numberNormalLevel))
                        {
                            lsButton.Skip();

                            // Because numberNormalLevel is 1-based,
                            // _levelButtons[numberNormalLevel] is the next level's button. On the
                            // world's last level, the path instead runs to the chest found under
                            // that element.
                            if (numberNormalLevel < Manager<WorldLevelDefinitionManager>.Instance
                                .GetNumberOfLevelsInWorld(_currentWorld))
                            {
                                // Every 8th level (8, 16, 24, ...) is passed to the path animation
                                // as targetIsAnotherTrack.
                                bool targetIsAnotherTrack = numberNormalLevel % 8 == 0;
                                GameObject nextButton = _levelButtons[numberNormalLevel];
                                // The next button is flagged as activated before the path
                                // animation starts towards it.
                                nextButton.GetComponent<LevelSelectionLevelButton>().IsActivated = true;
                                lsButton.transform.parent.GetComponent<LevelSelectionPath>()
                                    .AnimateLinePathMask(0.5f, lsButton.gameObject, nextButton, targetIsAnotherTrack, false);
                            }
                            else
                            {
                                bool targetIsAnotherTrack = numberNormalLevel % 8 == 0;
                                ChestItemLevelSelection chestLS = Utility.GetChildObjectWithTag(TAG_CHEST,
                                        _levelButtons[numberNormalLevel])
                                    .GetComponent<ChestItemLevelSelection>();
                                lsButton.transform.parent.GetComponent<LevelSelectionPath>()
                                    .AnimateLinePathMask(0.5f, lsButton.gameObject, chestLS, targetIsAnotherTrack, false);
                            }
                        }
                        else
                        {
                            lsButton.Finish();

                            if (numberNormalLevel < Manager<WorldLevelDefinitionManager>.Instance
                                .GetNumberOfLevelsInWorld(_currentWorld))
                            {
                                // If the next level was already unlocked, the path was drawn
                                // before, so the method returns here and also skips the bonus
                                // tutorial check below.
                                if (_levelButtons[numberNormalLevel].GetComponent<LevelSelectionLevelButton>()
                                    .IsAlreadyUnlocked)
                                {
                                    return;
                                }

                                bool targetIsAnotherTrack = numberNormalLevel % 8 == 0;
                                GameObject nextButton = _levelButtons[numberNormalLevel];
                                nextButton.GetComponent<LevelSelectionLevelButton>().IsActivated = true;
                                lsButton.transform.parent.GetComponent<LevelSelectionPath>()
                                    .AnimateLinePathMask(0.5f, lsButton.gameObject, nextButton, targetIsAnotherTrack, false);
                            }
                            else
                            {
                                bool targetIsAnotherTrack = numberNormalLevel % 8 == 0;
                                ChestItemLevelSelection chestLS = Utility.GetChildObjectWithTag(TAG_CHEST,
                                        _levelButtons[numberNormalLevel])
                                    .GetComponent<ChestItemLevelSelection>();
                                lsButton.transform.parent.GetComponent<LevelSelectionPath>()
                                    .AnimateLinePathMask(0.5f, lsButton.gameObject, chestLS, targetIsAnotherTrack, false);
                            }
                        }

                        // Reached after a skip or a first finish. If the finished level has bonus
                        // levels, the bonus tutorial runs the first time only.
                        if (Manager<WorldLevelDefinitionManager>.Instance
                            .GetLevelDefinitionData(_currentWorld, numberNormalLevel)
                            .BonusLevels.Count > 0)
                        {
                            //get the first button
                            GameObject lsBonusButton = GetItemsFromParent(TAG_BTN_BONUS, lsButton.gameObject)[0];

                            if (UserDataManager.FirstBonusLevelUnlocked == 0)
                            {
                                var destinationNormalLevel = _levelButtons[numberNormalLevel];

                                //animate with tutorial
                                AnimateScrollRectVerticalPositionToTargetLevel(lsButton.GetComponent<RectTransform>(),
                                    false);

                                // The flag is set before the coroutine starts, so a later finish
                                // of a level that has bonus levels does not start the tutorial
                                // again.
                                UserDataManager.FirstBonusLevelUnlocked = 1;

                                StartCoroutine(TutorialWaitsForLevelSelection(
                                    destinationNormalLevel.GetComponent<RectTransform>(),
                                    lsBonusButton.GetComponent<RectTransform>()));
                            }
                        }
                    }
                }
            }
            else
            {
                // A replayed bonus level changes nothing. A first finish marks the bonus finished
                // and opens the path to the next bonus or to the chest.
                if (!levelWasRestarted)
                {
                    GameObject parentNormalLevel = _levelButtons[numberNormalLevel - 1];

                    List<GameObject> bonusButtons = GetItemsFromParent(TAG_BTN_BONUS, parentNormalLevel);
                    LevelSelectionBonusLevelButton lsBonusButton =
                        bonusButtons[numberBonusLevel - 1].GetComponent<LevelSelectionBonusLevelButton>();
                    lsBonusButton.Finish();

                    // With a 1-based bonus number, bonusButtons[numberBonusLevel] is the next
                    // bonus: after bonus 2 of 3, index 2 is bonus 3; after bonus 3 of 3, the else
                    // branch goes to the chest.
                    if (numberBonusLevel < bonusButtons.Count)
                    {
                        LevelSelectionBonusLevelButton nextLevelSelectionButton =
                            bonusButtons[numberBonusLevel].GetComponent<LevelSelectionBonusLevelButton>();

                        if (nextLevelSelectionButton.IsAlreadyUnlocked)
                        {
                            return;
                        }

                        nextLevelSelectionButton.IsActivated = true;
                        lsBonusButton.AnimatePath(0.8f, nextLevelSelectionButton);
                    }
                    else
                    {
                        ChestItemLevelSelection chestButton = Utility.GetChildObjectWithTag(TAG_CHEST, parentNormalLevel)
                            .GetComponent<ChestItemLevelSelection>();

                        // The chest path is animated only while the chest for that ChestId has not
                        // yet been received.
                        if (!Manager<LevelManager>.Instance.GetReceivedBonusLevelChest(chestButton.ChestId))
                        {
                            lsBonusButton.AnimatePath(0.8f, chestButton);
                        }
                    }
                }
            }
        }


        private IEnumerator TutorialWaitsForLevelSelection(RectTransform nextLevelButton, RectTransform firstBonusButton)
        {
            //wait for a single frame
            yield return null;

            // The popup is set up one frame after the call that started this coroutine, so the
            // button positions it reads come after that frame.
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Tutorial, true);
            // Passes MaximumUnlockedLevel - 1 with bonus 1. When the finished level was the
            // newest, for example 7 with 8 now unlocked, this names the first bonus of level 7.
            Manager<MenuManager>.Instance.GetPopUp(PopUpType.Tutorial).GetComponent<Tutorial>()
                .SetLevelToload(UserDataManager.MaximumUnlockedLevel - 1, 1, this);

            // The guide animation is placed at the height of the next level's button, and the hand
            // points at the first bonus button.
            Manager<MenuManager>.Instance.GetPopUp(PopUpType.Tutorial).GetComponent<Tutorial>().StartAnimationClippy(
                null, TutorialType.UnlockBonus, false,
                nextLevelButton.transform.position.y);

            Manager<MenuManager>.Instance.GetPopUp(PopUpType.Tutorial).GetComponent<Tutorial>().EnableHandAnimation(
                firstBonusButton.transform.position, TutorialType.UnlockBonus);
        }

        /// <summary>
        /// Removes the glow and the animations that
        /// are being played when the level button is unlocked
        ///
        /// Or when the user is at a certain level button
        /// </summary>
        /// <param name="indexButton"></param>
        public void DisableLastLevelAnimation(int indexButton)
        {
            // The button must have both a glow child and an image child; the lookups return null
            // when a child is missing, which would make the calls below throw.
            _levelButtons[indexButton].transform.localScale = Vector3.one;
            var imgButton = GetChildObjectWithTag(TAG_BTN_IMG, _levelButtons[indexButton]);
            var highlight = GetChildObjectWithTag(TAG_IMG_GLOW, _levelButtons[indexButton]);
            highlight.SetActive(false);
            imgButton.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Gets the only child with the specific tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="parentOfChild"></param>
        /// <returns></returns>
        public GameObject GetChildObjectWithTag(string tag, GameObject parentOfChild)
        {
            // Only direct children are searched, in sibling order, and the first match is
            // returned; grandchildren are never checked.
            for (int i = 0; i < parentOfChild.transform.childCount; i++)
            {
                if (parentOfChild.transform.GetChild(i).tag == tag)
                {
                    return parentOfChild.transform.GetChild(i).gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the array of items from its parent that are in one tag
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="parentOfLevels"></param>
        /// <returns></returns>
        public List<GameObject> GetItemsFromParent(string tag, GameObject parentOfLevels)
        {
            // Collects every direct child with the tag in sibling order, which the 1-based bonus
            // numbers rely on; the list is empty when none match.
            List<GameObject> gameObjects = new List<GameObject>();
            for (int i = 0; i < parentOfLevels.transform.childCount; i++)
            {
                if (parentOfLevels.transform.GetChild(i).tag == tag)
                {
                    gameObjects.Add(parentOfLevels.transform.GetChild(i).gameObject);
                }
            }

            return gameObjects;
        }

        public GameObject GetChestFromParent(string tag, GameObject parentOfChest)
        {
            // Same search as GetChildObjectWithTag: the first direct child with the tag, or null.
            for (int i = 0; i < parentOfChest.transform.childCount; i++)
            {
                if (parentOfChest.transform.GetChild(i).tag == tag)
                {
                    return parentOfChest.transform.GetChild(i).gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks if the user is moving to another level button
        /// If it can go to another button start loading the level
        /// </summary>
        /// <param name="levelNr"></param>
        /// <param name="bonusLevel"></param>
        /// <param name="region"></param>
        public void BtnLevelSelectLevel(int levelNr, int bonusLevel, int region)
        {
            // Clicks are ignored while the scroll tween runs or while the menu blocks interaction,
            // so the avatar never gets two movements at once.
            if (PlayerIsMoving)
            {
                return;
            }

            if (!Manager<MenuManager>.Instance.UserCanInteract)
            {
                return;
            }

            // The onboarding event for pressing a level button is logged only once, because step
            // "E" is recorded straight after it.
            if (!UserDataManager.IsOnBoardingStepFinished("E"))
            {
                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.OnBoard_ButtonLevelSelectionPressed);
                UserDataManager.OnBoardingAddStep("E");
            }

            LoadLevel(levelNr, bonusLevel, region);
        }

        /// <summary>
        /// Checks whether level can be started
        /// </summary>
        /// <param name="currentLevel"></param>
        /// <param name="bonusLevel"></param>
        /// <returns></returns>
        private bool CanButtonStartThisLevel(int currentLevel, int bonusLevel)
        {
            // A level above the maximum unlocked one is refused with the denied sound and a locked
            // animation on the clicked bonus button or level button.
            if (currentLevel > UserDataManager.MaximumUnlockedLevel)
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxAccessDenied);

                if (bonusLevel != -1)
                {
                    List<GameObject> bonusButtons = GetItemsFromParent(TAG_BTN_BONUS, GetLevelButton(currentLevel - 1));
                    for (int i = 0; i < bonusButtons.Count; i++)
                    {
                        // The loop only finds the button at the 0-based index bonusLevel - 1.
                        if (i == bonusLevel - 1)
                        {
                            bonusButtons[i].GetComponent<LevelSelectionLevelButton>().PlayIsLockedAnimation();
                        }
                    }
                }
                else
                {
                    GetLevelButton(currentLevel - 1).GetComponent<LevelSelectionLevelButton>().PlayIsLockedAnimation();
                }

                return false;
            }

            // For bonus 2 and higher, the previous bonus must be completed. For bonus 3, i is 2,
            // which builds the key for bonus 2, while the locked animation plays on list element
            // 2, bonus 3's button.
            if (bonusLevel != -1 && bonusLevel != 1)
            {
                //check if the previous is already completed
                List<GameObject> lsBonusList = GetItemsFromParent(TAG_BTN_BONUS, GetLevelButton(currentLevel - 1));

                for (int i = 0; i < lsBonusList.Count; i++)
                {
                    if (i == bonusLevel - 1)
                    {
                        if (!Manager<LevelManager>.Instance.GetCompletedBonusLevel(Manager<LevelManager>.Instance
                            .GetLevelKey(currentLevel, i, true)))
                        {
                            //animate that it can't start
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxAccessDenied);
                            lsBonusList[i].GetComponent<LevelSelectionLevelButton>().PlayIsLockedAnimation();
                            return false;
                        }
                    }
                }
            }
            else if (bonusLevel == 1)
            {
                // Bonus 1 needs its parent level finished, meaning strictly below the maximum
                // unlocked level, and its bonuses unlocked. With maximum 6, bonus 1 of level 5 can
                // pass, but bonus 1 of level 6 cannot.
                if (UserDataManager.MaximumUnlockedLevel <= currentLevel ||
                    !GetLevelButton(currentLevel - 1).GetComponent<LevelSelectionLevelButton>().BonusLevelsAreUnlocked)
                {
                    GetItemsFromParent(TAG_BTN_BONUS, GetLevelButton(currentLevel - 1))[0]
                        .GetComponent<LevelSelectionLevelButton>().PlayIsLockedAnimation();
                    Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxAccessDenied);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks is the user is allowed to move to another level button
        /// </summary>
        /// <param name="currentLevel"></param>
        /// <param name="bonusLevel"></param>
        /// <param name="region"></param>
        public void LoadLevel(int currentLevel, int bonusLevel, int region)
        {
            if (!CanButtonStartThisLevel(currentLevel, bonusLevel))
            {
                return;
            }

            // The accepted target is kept for ShowStartLevelPopup, and the eye sprite is reset to
            // the skin's eye sprite and normal scale.
            _currentLevelNr = currentLevel;
            _currentBonusNr = bonusLevel;
            _currentRegion = region;

            SkinData skinData = Manager<SkinManager>.Instance.GetCurrentSkin();

            _eyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(skinData.Skin.EyeSprite,
                SkinManager.SpriteResolution.MIDRES);
            _eyeImage.SetNativeSize();
            _eyeImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // The new position is saved before any animation, so reopening the screen puts the
            // avatar on the target even if a movement is cut short.
            UserDataManager.PlayerCurrentLevelNumber = $"{_currentLevelNr},{_currentBonusNr}";

            if (currentLevel - 1 == CurrentPlayerLevelButtonIndex)
            {
                // Clicking the spot the avatar already stands on (the same level with the same
                // bonus, or both -1) opens the start popup instead of moving.
                if ((bonusLevel == -1 && _lastBonusLevel == -1) || bonusLevel == _lastBonusLevel)
                {
                    Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);
                    Debug.Log("SetNormalLevel");
                    ShowStartLevelPopup();

                    Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Remove(_playerObject);
                }
            }


            //if user is currently in the bonus level zone, have the chicken face to the left
            //so its looks easier when flying back to the normal level

            if (currentLevel - 1 == CurrentPlayerLevelButtonIndex && bonusLevel == -1 && _lastBonusLevel != -1)
            {
                _playerObject.GetComponent<PlayerLevelSelectionAnimation>().MoveBonusTowardsLevel(
                    CurrentPlayerLevelButtonIndex,
                    currentLevel - 1, _levelButtons, _lastBonusLevel);
            }
            else if (currentLevel - 1 == CurrentPlayerLevelButtonIndex && bonusLevel != -1 && _lastBonusLevel == -1)
            {
                _playerObject.GetComponent<PlayerLevelSelectionAnimation>().MoveToBonusLevelFromLevel(
                    currentLevel - 1,
                    CurrentPlayerLevelButtonIndex, _levelButtons, bonusLevel - 1);
            }
            else if (currentLevel - 1 != CurrentPlayerLevelButtonIndex && bonusLevel != -1)
            {
                // From the start location (index -1) the avatar sets off along the path from the
                // first level.
                _playerObject.GetComponent<PlayerLevelSelectionAnimation>().MoveToBonusLevelFromLevel(
                    currentLevel - 1,
                    Mathf.Max(CurrentPlayerLevelButtonIndex, 0), _levelButtons, bonusLevel - 1);
            }
            else if (currentLevel - 1 == CurrentPlayerLevelButtonIndex && bonusLevel != -1 && _lastBonusLevel != bonusLevel)
            {
                _playerObject.GetComponent<PlayerLevelSelectionAnimation>().MoveBonusToBonus(_lastBonusLevel - 1,
                    bonusLevel - 1, _levelButtons[currentLevel - 1]);
            }
            else if (currentLevel - 1 != CurrentPlayerLevelButtonIndex && _lastBonusLevel == -1)
            {
                //move to level button
                if (CurrentPlayerLevelButtonIndex >= 0)
                {
                    _playerObject.GetComponent<PlayerLevelSelectionAnimation>().MoveToNormalLevel(currentLevel - 1,
                        CurrentPlayerLevelButtonIndex, _levelButtons);
                }
                else
                {
                    _playerObject.GetComponent<PlayerLevelSelectionAnimation>().MoveFromStart(_levelButtons);
                }
            }
            else if (currentLevel - 1 != CurrentPlayerLevelButtonIndex && _lastBonusLevel != -1)
            {
                //move to previous level and then move towards new level
                _playerObject.GetComponent<PlayerLevelSelectionAnimation>().MoveBonusTowardsLevel(
                    CurrentPlayerLevelButtonIndex,
                    currentLevel - 1, _levelButtons, _lastBonusLevel);
            }

            // The current position is updated only after the movement was chosen, because each
            // animation call needs the old index and bonus.
            CurrentPlayerLevelButtonIndex = currentLevel - 1;
            _lastBonusLevel = bonusLevel;
        }

        public void ShowStartLevelPopup()
        {
            // Uses the level, bonus and region stored by the last accepted LoadLevel.
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.StartLevel, true);
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<StartLevelPopup>()
                .SetCorrectValues(_currentLevelNr, _currentBonusNr, _currentRegion);
        }

        public void LockScrollRect()
        {
            // Disabling the ScrollRect component stops the user from dragging the map until
            // UnLockScrollRect enables it again.
            _buttonScrollRect.enabled = false;
        }

        public void UnLockScrollRect()
        {
            _buttonScrollRect.enabled = true;
        }

        /// <summary>
        /// If the user can't interact leave
        /// </summary>
        public void BtnOpenShop()
        {
            if (!Manager<MenuManager>.Instance.UserCanInteract)
            {
                return;
            }

            OpenShop();
        }

        private void OpenShop()
        {
            // Without network access, an error popup with the no-internet message opens instead of
            // the shop.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Error, true);
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>()
                    .SetMessage(MessagePopUp.Message.NOINTERNET);
            }
            else
            {
                Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Shop, true);
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>()
                    .ShowPopUp(ShopPopUp.PurchaseType.NONE);
            }
        }

        public void OnStoreInitSucces(bool success)
        {
            // On success the shop screen opens; otherwise an error popup reports that the shop
            // items could not be loaded.
            if (success)
            {
                Manager<MenuManager>.Instance.ShowScreen(ScreenType.Shop);
                return;
            }

            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Error, true);
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>()
                .SetMessage(MessagePopUp.Message.SHOPITEMS);
        }

        /// <summary>
        /// Only open the shop if the user is allowed to
        /// </summary>
        public void BtnOpenSkinShop()
        {
            if (!Manager<MenuManager>.Instance.UserCanInteract)
            {
                return;
            }

            OpenSkinShop();
        }

        private void OpenSkinShop()
        {
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.CustomizePlayer);
        }

        /// <summary>
        /// If the user skips a level, it is saved in this way.
        /// Also the next level is unlocked
        /// </summary>
        public void UpdateAfterSkipLevel()
        {
            // The maximum unlocked level goes up before the skip is recorded. The 1-based number
            // of the avatar's level is then passed back as a finished normal level, with bonus -1
            // and not restarted.
            UserDataManager.MaximumUnlockedLevel++;
            Manager<LevelManager>.Instance.SetSkippedLevel(CurrentPlayerLevelButtonIndex + 1);
            Manager<LevelManager>.Instance.GoBackToLevelSelectionFromLevel(-1, CurrentPlayerLevelButtonIndex + 1, false);
            AnalyticsHandler.NormalLevelStartedFirstTime(CurrentPlayerLevelButtonIndex + 1);
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.SkipLevel, "LevelSkipped",
                (CurrentPlayerLevelButtonIndex + 1).ToString());
        }

        /// <summary>
        /// Delete all the level selection books and clears the list
        /// Also resets the player position data
        /// </summary>
        public void ClearLevelSelection()
        {
            // Resets the position state to world 1, the first level button, no bonus and no
            // movement.
            _currentWorld = 1;
            _lastBonusLevel = -1;
            // The avatar is moved out from under the buttons first, because destroying a
            // GameObject also destroys its children.
            _playerObject.transform.SetParent(_buttonScrollRectContent);
            PlayerIsMoving = false;
            CurrentPlayerPositionButton = null;
            CurrentPlayerLevelButtonIndex = 0;

            foreach (var levelObject in _levelButtons)
            {
                Destroy(levelObject);
            }

            // An empty button list makes the next OnEnable rebuild the map.
            _levelButtons.Clear();

            foreach (GameObject bonusObject in _currentBonusParentButtons)
            {
                Destroy(bonusObject);
            }

            _currentBonusParentButtons.Clear();

            foreach (GameObject item in _itemsToDestroy)
            {
                Destroy(item);
            }

            _itemsToDestroy.Clear();
        }

        /// <summary>
        /// Animates the scrollrect to one of the targets
        /// </summary>
        /// <param name="target"></param>
        public void AnimateScrollRectVerticalPositionToTargetLevel(RectTransform target, bool hasToAnimate)
        {
            // The avatar is attached to the current position button before measuring, so it moves
            // with the content while scrolling.
            _playerObject.transform.SetParent(CurrentPlayerPositionButton.transform);
            _playerObject.transform.SetAsLastSibling();
            // Layout is forced to update so CenterOnItem reads the target's current position and
            // not one from before this frame's changes.
            Canvas.ForceUpdateCanvases();
            float newVerticalNormalizedPosition =
                _buttonScrollRect.gameObject.GetComponent<ContentSizeChanged>().CenterOnItem(target).y;

            // Clicks stay blocked until the tween's completion callback clears this flag.
            PlayerIsMoving = true;
            float duration = 0;

            if (hasToAnimate)
            {
                // Duration is proportional to the normalized distance: moving from 0.9 to 0.4
                // lasts 0.5 * 7 = 3.5 seconds. Without animation it stays 0.
                duration = Mathf.Abs(newVerticalNormalizedPosition - _buttonScrollRect.verticalNormalizedPosition) *
                           ANIMATION_TIME_MULTIPLIER;
            }

            _buttonScrollRect.DOVerticalNormalizedPos(newVerticalNormalizedPosition, duration).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    PlayerIsMoving = false;
                    _playerObject.GetComponent<PlayerLevelSelectionAnimation>().JumpPlayerStartPlay();

                    // Only animated scrolls notify listeners that the focus animation has ended.
                    if (hasToAnimate)
                    {
                        EndScrollRectFocusOnTargetLevelAnimation();
                    }
                });
        }

        public void EndScrollRectFocusOnTargetLevelAnimation()
        {
            // With no subscribers the event is null, and nothing is raised.
            if (OnFinishScrollRectFocusOnTargetLevelAnimation != null)
            {
                OnFinishScrollRectFocusOnTargetLevelAnimation();
            }
        }
    }
}
