/*
 * Drives the in-level HUD. OnEnable lays out the walkway and inventory row for the camera aspect.
 * Each LoadNewLevel call resets buttons, star or money icons, key, Pacman and pickup slots, bonus
 * panels and background tiles for the given ActiveLevel. Gameplay calls such as UpdateKeys,
 * PickUpKeyVisual, UpdateStarIndicator and UpdateInventoryPickupItems then change that state in
 * place. Awake parks both bonus panels one panel-height below their saved start positions.
 * LoadNewLevel slides one of them back up, and the LevelManager end-of-level event parks both
 * again.
 */
using System.Collections.Generic;
using DG.Tweening;
using General.Util;
using MazeGame.Core;
using MazeGame.Core.Animation;
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using KeyColor = General.Extensions.KeyColor;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class GameScreen : ScreenBase
    {
        /// <summary>
        /// Star amount the indicator is assumed to show; UpdateStarIndicator ignores a call
        /// carrying this value, and LoadNewLevel sets it back to 3 for every level.
        /// </summary>
        private int _lastStarIndicatorAmount = 3;
        [SerializeField] private GameObject _invPacmanKey;
        [SerializeField] private GameObject[] _invKeys;
        [SerializeField] private GameObject _topPanel;
        [SerializeField] private GameObject _bottomPanel;
        [SerializeField] private GameObject _bonusLevelPanel;
        [SerializeField] private GameObject _bonusLevelPanelNoInventory;
        [SerializeField] private Transform _zoomTransform;
        [SerializeField] private RectTransform _transformEnergyIcon;
        [SerializeField] private Image _zoomImage;
        [SerializeField] private InventoryPickupItem[] _inventoryPickUpItems;
        [SerializeField] private Button _panicButton;
        [SerializeField] private Button _restartButton;
        [SerializeField] private Sprite _zoomOutSprite;
        [SerializeField] private Sprite _zoomInSprite;
        [SerializeField] private TextMeshProUGUI _currentTestText;
        [SerializeField] private TextMeshProUGUI _currentDirectionTestText;
        [SerializeField] private TextMeshProUGUI _currentAngleTestText;
        [SerializeField] private HorizontalLayoutGroup _inventoryLayoutGroup;
        [SerializeField] private RectTransform _walkwayTransform;
        [SerializeField] private CameraControl _cameraControl;
        [SerializeField] private GameObject _backgroundItemPrefab;
        [SerializeField] private Transform _backgroundContent;
        [SerializeField] private GameObject[] _starIcons;
        [SerializeField] private GameObject[] _moneyIcons;
        [SerializeField] private GameObject _starHolder;
        [SerializeField] private GameObject _moneyHolder;
        [SerializeField] private RectTransform _levelPanel;
        [SerializeField] private GameObject _hintPanel;
        [SerializeField] private GameObject _togglePauseOverlay;
        
        private ActiveLevel _currentLevel;

        private bool _zoomFullscreen = false;
        private Vector3 _startPositionBonusLevelPanel;
        private Vector3 _startPositionBonusLevelPanelNoInventory;

        
        private float _heightBonusLevelPanel;

        /// <summary>
        /// Recomputed by each LoadNewLevel; becomes true when any key colour, the Pacman slot or a
        /// pickup item applies to the level, and then decides whether the bottom bar shows and
        /// which bonus panel slides in.
        /// </summary>
        private bool _shouldShowInventory;
        
        public RectTransform TransformEnergyIcon => _transformEnergyIcon;
        public GameObject InventoryPacman => _invPacmanKey;
        public GameObject[] InventoryKeys => _invKeys;
        public InventoryPickupItem[] InventoryPickUpItems => _inventoryPickUpItems;
        public Transform ZoomTransform => _zoomTransform;

        private void Start()
        {
            // The end-of-level handler is hooked once for the lifetime of the screen; the battery
            // handler below is hooked only if a level was already loaded before Start ran.
            Manager<LevelManager>.Instance.OnLevelEnded += LevelHasEnded;
            if (_currentLevel != null)
            {
                _currentLevel.HudBattery.OnChangeBatteryData += UpdateStarIndicator;
            }
        }

        void Awake()
        {
            Vector3[] corners = new Vector3[4];
            // GetWorldCorners fills the array in bottom-left, top-left, top-right, bottom-right
            // order and in world space, so the height matches the units of transform.position used
            // below.
            _bonusLevelPanel.GetComponent<RectTransform>().GetWorldCorners(corners);
            // World-space height from the bottom-left corner (corners[0]) to the top-left corner
            // (corners[1]).
            // Both bonus panels are moved down by this amount and later slide back up from there.
            _heightBonusLevelPanel = (corners[1].y - corners[0].y);
            
            // The start positions must be read before the downward shift, because LevelHasEnded
            // and the slide-in tweens in LoadNewLevel return to these exact positions.
            _startPositionBonusLevelPanel = _bonusLevelPanel.transform.position;
            _startPositionBonusLevelPanelNoInventory = _bonusLevelPanelNoInventory.transform.position;
            
            _bonusLevelPanel.transform.position -= new Vector3( 0,_heightBonusLevelPanel, 0);
            _bonusLevelPanel.SetActive(false);
            
            _bonusLevelPanelNoInventory.transform.position -= new Vector3( 0,_heightBonusLevelPanel, 0);
            _bonusLevelPanelNoInventory.SetActive(false);
        }

        private void OnEnable()
        {
            // Camera.aspect is width divided by height, so portrait screens fall below 1; for
            // example 1080x2340 gives about 0.46 and takes the first band, while exactly 0.6 falls
            // into the third band.
            if (Camera.main.aspect <= 0.5f)
            {
                _walkwayTransform.anchoredPosition = new Vector2(-30, _walkwayTransform.anchoredPosition.y);
                _inventoryLayoutGroup.padding.left = 7;
                _inventoryLayoutGroup.spacing = 8;
            }
            else if (Camera.main.aspect > 0.5f && Camera.main.aspect < 0.6f)
            {
                _walkwayTransform.anchoredPosition = new Vector2(-38, _walkwayTransform.anchoredPosition.y);
                _inventoryLayoutGroup.padding.left = 15;
                _inventoryLayoutGroup.spacing = 15;
            }
            else if (Camera.main.aspect >= 0.6f && Camera.main.aspect <= 0.65f)
            {
                _walkwayTransform.anchoredPosition = new Vector2(-38, _walkwayTransform.anchoredPosition.y) ;
                _inventoryLayoutGroup.padding.left = 18;
                _inventoryLayoutGroup.spacing = 15;
            }
            else 
            {
                _walkwayTransform.anchoredPosition = new Vector2(-38, _walkwayTransform.anchoredPosition.y);
                _inventoryLayoutGroup.padding.left = 18;
                _inventoryLayoutGroup.spacing = 20;
            }
        }

        #region Buttons

        public void BtnPanicButton()
        {
            OpenPanicPopUp();
            
        }

        public void BtnShowHint()
        {
            ShowHint();
        }

        public void BtnZoomInOut()
        {
            ZoomInOut();
        }

        public void BtnRestart()
        {
            // Passing false kills every running tween without jumping it to its end, which stops
            // bonus-panel slides or icon scaling before the level reloads.
            DOTween.KillAll(false);
            // Test levels use their own restart path and return early, so only non-test restarts
            // are logged to analytics.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.TestLevel)
            {
                Manager<LevelManager>.Instance.RestartTestLevel();
                return;
            }
                
            Manager<LevelManager>.Instance.RestartLevel(Extensions.ResultLevelEnded.Restart, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode);
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.RestartLevelInGame);
        }

        public void BtnIncreaseTest()
        {
            IncreaseTest();
        }
        public void BtnIncreaseDirectionTest()
        {
            IncreaseDirectionTest();
        }
        public void BtnIncreaseAngleTest()
        {
            IncreaseAngleTest();
        }

        #endregion

        private void ShowHint()
        {
            Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.Error);
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.BETAVERSION);
        }

        private void LevelHasEnded()
        {
            // The panels are reset from the stored start positions rather than shifted from their
            // current position, so repeated level ends never push them further down.
            _bonusLevelPanel.transform.position = _startPositionBonusLevelPanel;
            _bonusLevelPanel.transform.position -= new Vector3( 0,_heightBonusLevelPanel, 0);
            _bonusLevelPanel.SetActive(false);
            
            _bonusLevelPanelNoInventory.transform.position = _startPositionBonusLevelPanelNoInventory;
            _bonusLevelPanelNoInventory.transform.position -= new Vector3( 0,_heightBonusLevelPanel, 0);
            _bonusLevelPanelNoInventory.SetActive(false);
        }

        private void IncreaseTest()
        {
            // Advances the player's swipe test index and then prints the new index with a short
            // label; the two sibling methods below do the same for the direction and angle tests.
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.gameObject.GetComponent<UserInputController>().NextSwipeTest();
            _currentTestText.text = "swipe: "+Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.gameObject.GetComponent<UserInputController>().CurrentSwipeTestIndex.ToString();
        }
        private void IncreaseDirectionTest()
        {
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.gameObject.GetComponent<UserInputController>().NextDirectionTest();
            _currentDirectionTestText.text = "direct: "+Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.gameObject.GetComponent<UserInputController>().CurrentDirectionTestIndex.ToString();
        }
        private void IncreaseAngleTest()
        {
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.gameObject.GetComponent<UserInputController>().NextAngleTest();
            _currentAngleTestText.text = "angle: "+Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.gameObject.GetComponent<UserInputController>().CurrentAngleTestIndex.ToString();
        }

        public void HideTopBar()
        {
            _topPanel.SetActive(false);
        }

        public void ShowTopBar()
        {
            _topPanel.SetActive(true);
        }

        public void HideBottomBar()
        {
            _bottomPanel.SetActive(false);
        }

        public void ShowBottomBar()
        {
            _bottomPanel.SetActive(true);
        }

        /// <summary>
        /// Both buttons stay disabled after this method; it does not re-enable them.
        /// </summary>
        public void AnimateTopBar()
        {
            _panicButton.interactable = false;
            _restartButton.interactable = false;
            // The resting position is saved before the bar is moved, because the slide-in tween
            // returns to this Y.
            Vector2 lastPositionTopPanel = _topPanel.transform.position;
            // Off-screen start height: the screen height plus twice the panel height, with Abs
            // keeping the offset upward when sizeDelta.y is negative. For example, a height of
            // 1920 and sizeDelta.y of -150 give 2220.
            float hiddenTopBarY = (Screen.height + Mathf.Abs(_topPanel.GetComponent<RectTransform>().sizeDelta.y * 2f));
            // A zero-duration tween snaps the bar off screen before it is activated, so it never
            // shows at its resting spot first.
            _topPanel.transform.DOMoveY(hiddenTopBarY, 0, false);
            _topPanel.SetActive(true);
            _currentLevel.HudBattery.AnimateToEmpty();
            // The bar slides down over 0.5 seconds; the tutorial battery animation starts only
            // after it arrives, while the battery's empty animation starts at once.
            _topPanel.transform.DOMoveY(lastPositionTopPanel.y, 0.5f, false).SetEase(Ease.Linear).OnComplete(() =>
            {
                _currentLevel.HudBattery.AnimateTutorialBattery();
            });
        }

        public void SetTutorialState()
        {
            _panicButton.interactable = false;
            _restartButton.interactable = false;
        }
        
        private void OpenPanicPopUp()
        {
            Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.Panic);
        }

        private void ZoomInOut()
        {
            _cameraControl.BtnToggleZoomFullScreen();
        }

        public void LoadNewLevel(ActiveLevel newLevel)
        {
            // The level is stored first because InstantiateInventoryPickupItems and
            // UpdateStarIndicator read _currentLevel.
            _currentLevel = newLevel;
            _restartButton.interactable = true;
            _panicButton.interactable = true;
            _hintPanel.SetActive(false);
            _togglePauseOverlay.SetActive(false);
            // Only Hint mode changes the HUD here: it locks restart and panic and shows the hint
            // panel and pause overlay, which every other mode has just hidden.
            switch (newLevel.CurrentPlayMode)
            {
                case ActiveLevel.LevelPlayMode.TestLevel:
                case ActiveLevel.LevelPlayMode.Normal:
                case ActiveLevel.LevelPlayMode.Bonus:
                    break;
                case ActiveLevel.LevelPlayMode.Hint:
                    _restartButton.interactable = false;
                    _panicButton.interactable = false;
                    _hintPanel.SetActive(true);
                    _togglePauseOverlay.SetActive(true);
                    break;
                default:
                    break;
            }
            
            _lastStarIndicatorAmount = 3;
            if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
            {
                
                _moneyHolder.SetActive(true);
                _starHolder.SetActive(false);
                
                
                // Icons are restored to full scale because UpdateStarIndicator shrinks them to
                // zero during the previous level.
                for (var i = 0; i < _moneyIcons.Length; i++)
                {
                    _moneyIcons[i].transform.localScale = Vector3.one;
                }
                
            }
            else
            {
                _moneyHolder.SetActive(false);
                _starHolder.SetActive(true);
                
                for (int i = 0; i < _starIcons.Length; i++)
                {
                    _starIcons[i].transform.localScale = Vector3.one;
                }


            }

            // The flag must be cleared before InstantiateInventoryPickupItems runs, since that
            // call and the key and Pacman checks below only ever set it to true.
            _shouldShowInventory = false;
            _invPacmanKey.SetActive(false);
            UpdatePacmanCoin();
            InstantiateInventoryPickupItems();
            for (int i = 0; i < _invKeys.Length; i++)
            {
                _invKeys[i].SetActive(false);
                // HasKeyColors is read with the same index as _invKeys, so it needs at least as
                // many entries as there are key slots.
                if (!_currentLevel.Properties.HasKeyColors[i])
                {
                    _invKeys[i].SetActive(false);
                }
                else
                {
                    _shouldShowInventory = true;
                    _invKeys[i].SetActive(true);
                }

            }
            if (_currentLevel.Properties.HasPacman)
            {
                _invPacmanKey.SetActive(true);
                _shouldShowInventory = true;
            }
            Manager<LevelManager>.Instance.LevelTransform.gameObject.SetActive(true);

            // Set tutorial
            if (!Manager<TutorialManager>.Instance.IsFirstTimeTutorialSequenceCompleted())
            {
                SetTutorialState();
            }
            
            // Animate ui at the bottom
            if (_shouldShowInventory)
            {
                ShowBottomBar();
                // In bonus mode the panel is shown while still parked below its start, then slides
                // up over 0.5 seconds after a 1 second delay; the second panel variant is used
                // when there is no bottom inventory bar.
                if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
                {
                    _bonusLevelPanel.SetActive(true);
                    _bonusLevelPanel.transform.DOMove(_startPositionBonusLevelPanel, 0.5f).SetDelay(1f);
                }
            }
            else
            {
                HideBottomBar();
                if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
                {
                    _bonusLevelPanelNoInventory.SetActive(true);
                    _bonusLevelPanelNoInventory.transform.DOMove(_startPositionBonusLevelPanelNoInventory, 0.5f).SetDelay(1f);
                }
            }
                
            // Set tests
            _currentTestText.text = "swipe: "+newLevel.Properties.Player.gameObject.GetComponent<UserInputController>().CurrentSwipeTestIndex.ToString();
            _currentDirectionTestText.text = "direct: "+newLevel.Properties.Player.gameObject.GetComponent<UserInputController>().CurrentDirectionTestIndex.ToString();
            _currentAngleTestText.text = "angle: "+newLevel.Properties.Player.gameObject.GetComponent<UserInputController>().CurrentAngleTestIndex.ToString();
            
            // Create background
            CreateBackgrounds(newLevel.Properties.Region);
        }
        private void CreateBackgrounds(int region)
        {
            Sprite sprite = null;
            Material material = null;
            Color32 color = new Color32(255, 255, 255, 255);
            // A region of -1 takes the sprite of region 0 and the material of region 1, and keeps
            // the white colour set above.
            if (region == -1)
            {
                sprite = Manager<BackgroundDefinitions>.Instance.GetSpriteBasedOnRegion(0);
                material = Manager<BackgroundDefinitions>.Instance.GetLevelMaterialBasedOnRegion(1);
            }
            else
            {
                sprite = Manager<BackgroundDefinitions>.Instance.GetSpriteBasedOnRegion(region);
                material = Manager<BackgroundDefinitions>.Instance.GetLevelMaterialBasedOnRegion(region);
                color = Manager<BackgroundDefinitions>.Instance.GetLevelColorBasedOnRegion(region);
            }

            float width = Utility.ConvertToReferenceHeight(Screen.width);
            float height = Utility.ConvertToReferenceHeight(Screen.height);
            // The sprite is stretched to the screen width, keeping its height-to-width ratio, and
            // enough tiles are stacked to cover the height. For example, a converted width of 600,
            // a height of 1300 and a 1024-wide, 512-high sprite give an aspect of 0.5, a tile
            // height of 300 and ceil(4.33) = 5 tiles.
            float aspect = (float)sprite.texture.height / (float)sprite.texture.width;
            float newHeight = width * aspect;
            int items = Mathf.CeilToInt(height / newHeight);
            
            for (var i = 0; i < items; i++)
            {
                
                GameObject item = Instantiate(_backgroundItemPrefab);
                Image imageItem = item.GetComponent<Image>();
                imageItem.sprite = sprite;
                imageItem.material = material;
                imageItem.color = color;
                item.GetComponent<RectTransform>().sizeDelta = new Vector2(width, newHeight);
                
                // Scale is reset after reparenting so each tile keeps the size set in sizeDelta
                // under the content transform.
                item.transform.SetParent(_backgroundContent);
                item.transform.localScale = Vector3.one;

            }
        }

        public void DeleteBackgrounds()
        {
            // Each child is detached before Destroy because Unity destroys objects only at the end
            // of the frame; without the detach, childCount would never drop and the loop would not
            // end.
            while( _backgroundContent.childCount > 0 )
            {
                Transform child = _backgroundContent.GetChild(0);
                child.SetParent(null);
                Destroy( child.gameObject );
            }
        }

        public void EnableZoomImage()
        {
            _zoomImage.gameObject.GetComponent<Button>().interactable = true;
        }

        public void UpdateStarIndicator(int stars)
        {
            // stars is used directly as an icon index, so it must lie between 0 and the icon count
            // minus 1. For example, a value of 2 shrinks the third icon to zero over 1 second with
            // an OutBack ease.
            if (stars == _lastStarIndicatorAmount)
            {
                return;
            }

            if (_currentLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Bonus)
            {
                _moneyIcons[stars].transform.DOScale(Vector3.zero, 1).SetEase(Ease.OutBack);
            }
            else
            {
                for (var i = 0; i < _starIcons.Length; i++)
                {
                    _starIcons[stars].transform.DOScale(Vector3.zero, 1).SetEase(Ease.OutBack);
                }    
            }
            
        }

        public void UpdatePacmanCoin()
        {
            // Child 1 of the Pacman slot holds the count text, which is read from the
            // LevelManager's current level rather than from _currentLevel.
            _invPacmanKey.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = Manager<LevelManager>.Instance.CurrentActiveLevel.CollectedPacmanKeys.ToString();
        }
        public void UpdateKeys(List<KeyColor> keys)
        {
            // Keys are tallied into four slots, one per colour from A to D, and other values are
            // ignored. For example, [A, A, C] gives [2, 0, 1, 0]. Slots with a zero count get
            // their badge hidden, but the text is still written, so the badge shows the right
            // number when PickUpKeyVisual turns it back on.
            int[] colorAmounts = new int[4];
            foreach (var key in keys)
            {
                switch (key)
                {
                    case KeyColor.A:
                        colorAmounts[0]++;
                        break;
                    case KeyColor.B:
                        colorAmounts[1]++;
                        break;
                    case KeyColor.C:
                        colorAmounts[2]++;
                        break;
                    case KeyColor.D:
                        colorAmounts[3]++;
                        break;
                    default:
                        break;
                }
            }
            
            // colorAmounts has four entries, so this loop relies on there being no more than four
            // key slots.
            for (int i = 0; i < _invKeys.Length; i++)
            {
                if (colorAmounts[i] <= 0)
                {
                    KeyEmptyVisual(i);
                }
                _invKeys[i].transform.GetChild(1).GetChild(0).GetComponent<TextMeshProUGUI>().text = colorAmounts[i].ToString();
                
            }
        }
        public void PickUpPacmanCoinVisual()
        {
            _invPacmanKey.GetComponent<PacmanCoinPickupAnimation>().PickupCoin();
            UpdatePacmanCoin();
        }
        public void PickUpKeyVisual(int index)
        {
            // Child 1 is the count badge that KeyEmptyVisual hides; it is turned back on before
            // the pickup animation plays.
            if (!_invKeys[index].transform.GetChild(1).gameObject.activeSelf)
            {
                _invKeys[index].transform.GetChild(1).gameObject.SetActive(true);
            }
            _invKeys[index].GetComponent<KeyPickupAnimation>().PickupKey();
        }

        public void UseKeyVisual(int index)
        {
            _invKeys[index].GetComponent<KeyPickupAnimation>().UsePickUpKey();
        }

        public void KeyEmptyVisual(int index)
        {
            _invKeys[index].transform.GetChild(1).gameObject.SetActive(false);
        }

        public void InstantiateInventoryPickupItems()
        {
            foreach (var pickupItem in _inventoryPickUpItems)
            {
                // Each item is activated before the check so that items hidden by an earlier level
                // are re-evaluated; items not in this level are hidden again.
                pickupItem.gameObject.SetActive(true);
                if (!pickupItem.IsItemInLevel(_currentLevel))
                {
                    pickupItem.gameObject.SetActive(false);
                }
                else
                {
                    _shouldShowInventory = true;
                    // Items in the level start each level at amount 0, with a blank-free count of
                    // "0", a disabled button and the locked visual; UpdateInventoryPickupItems
                    // later unlocks them as amounts rise.
                    pickupItem.Amount = 0;
                    pickupItem.transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = pickupItem.Amount.ToString();
                    pickupItem.GetComponent<Button>().interactable = false;
                    pickupItem.ItemLockedVisual();
                    pickupItem.gameObject.SetActive(true);
                }
            }
        }

        public void UpdateInventoryPickupItems()
        {
            foreach (var pickupItem in _inventoryPickUpItems)
            {
                if (pickupItem.IsItemInLevel(_currentLevel))
                {
                    // The menu-wide selection flag is cleared for every item present in the level,
                    // and each item is deselected before its amount is checked.
                    Manager<MenuManager>.Instance.ItemIsSelect = false;
                    pickupItem.Deselect();
                    pickupItem.UpdateText();
                    // Items with stock get their action reset, a white icon tint (child 1), an
                    // enabled button and a count text (child 2, then child 0); empty items are
                    // disabled and their count text is blanked.
                    if (pickupItem.Amount > 0)
                    {
                        pickupItem.ResetAction();
                        pickupItem.transform.GetChild(1).GetComponent<Image>().color = Color.white;
                        pickupItem.GetComponent<Button>().interactable = true;
                        pickupItem.transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = pickupItem.Amount.ToString();
                    }
                    else
                    {
                        pickupItem.GetComponent<Button>().interactable = false;
                        pickupItem.transform.GetChild(2).transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";
                    }
                }
                else
                {
                    pickupItem.gameObject.SetActive(false);
                }
            }
        }
    }
}
