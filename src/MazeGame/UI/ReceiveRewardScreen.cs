/*
 * Plays a treasure chest opening and hands out its reward. StartCollectReward waits a second, then
 * CollectReward plays the chest animation and, once it ends, spawns one display object per reward
 * kind into _itemsToGive and calls ShowReward. ShowReward credits the coins and batteries, then
 * chains one jump tween per object onto _chestOpeningSequence and shows the continue button when
 * that sequence is killed. BtnContinue and SkipSequence can cut in at any point;
 * FastForwardAnimation and SkipSequence check _itemsReceived so they only credit the currency when
 * ShowReward has not. OnDisable destroys the spawned objects and closes the chest again for the
 * next visit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MazeGame.Util;
using DG.Tweening;
using TMPro;
using General.Extensions;
using General.Util;
using MazeGame.Managers;
using I2.Loc;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class ReceiveRewardScreen : ScreenBase
    {
        [SerializeField] private Animator _animatorChest;
        [SerializeField] private GameObject _coinReceivePrefab;
        [SerializeField] private GameObject _batteryReceivePrefab;
        [SerializeField] private GameObject _skinReceivePrefab;
        [SerializeField] private GameObject _chestObjectClosed;
        [SerializeField] private GameObject _chestObjectOpened;
        [SerializeField] private RectTransform _positionToStartFrom;
        [SerializeField] private RectTransform _positionToStartFromCoinAndBattery;
        [SerializeField] private RectTransform[] _positionsToTweenTo;
        [SerializeField] private Button _continueButton;
        [SerializeField] private TextMeshProUGUI _textSubHeader;

        /// <summary>
        /// Spawned reward objects keyed by kind, so each kind appears at most once per opening; the
        /// objects are parented under _positionToStartFrom and destroyed in OnDisable.
        /// </summary>
        private Dictionary<RewardType, GameObject> _itemsToGive = new Dictionary<RewardType, GameObject>();
        
        /// <summary>
        /// Kept so ShowReward and the skip paths can credit the amounts after the opening callback
        /// has run.
        /// </summary>
        private WorldLevelDefinitionManager.RewardData _currentReward;
        
        /// <summary>
        /// Holds the opening delay timer first and the jump chain later; the skip paths kill
        /// whichever one is current.
        /// </summary>
        private Sequence _chestOpeningSequence;
        
        /// <summary>
        /// Set once coins and batteries are credited, so the skip paths don't credit them a second
        /// time.
        /// </summary>
        private bool _itemsReceived;
        /// <summary>
        /// Becomes true when the jump chain is killed or fast-forwarded; until then Continue
        /// fast-forwards instead of leaving the screen.
        /// </summary>
        private bool _sequenceCompleted;

        private void OnEnable()
        {
            // Each visit starts with the continue button hidden and the header text refreshed for
            // the current region.
            _sequenceCompleted = false;
            _continueButton.gameObject.SetActive(false);
            SetTextElements();
        }

        public void OnDisable()
        {
            // Clears spawned rewards and restores the closed chest, so reopening the screen starts
            // from the state CollectReward expects.
            foreach (var keyValue in _itemsToGive)
            {
                Destroy(keyValue.Value);
            }

            // A fresh dictionary lets the next CollectReward add each kind again without a
            // duplicate key.
            _itemsToGive = new Dictionary<RewardType, GameObject>();
            _chestObjectClosed.SetActive(true);
            _chestObjectOpened.SetActive(false);
        }

        public void SetTextElements()
        {
            // Region is zero-based and the text uses one-based ordinals. For example, Region 0 is
            // shown as the first region; a chest opened before any level is played shows the first.
            _textSubHeader.text = string.Format(LocalizationManager.GetTranslation("txtFoundTreasureChest"), TranslationHelper.TranslationOfOrdinalNumber((Manager<LevelManager>.Instance.CurrentActiveLevel?.Region ?? 0) +1));
        }


        /// <summary>
        /// Gives the screen one second on display before the chest starts opening.
        /// </summary>
        private IEnumerator WaitForOpenChest(WorldLevelDefinitionManager.RewardData reward)
        {
            yield return new WaitForSeconds(1);
            CollectReward(reward);
        }

        public void StartCollectReward(WorldLevelDefinitionManager.RewardData reward)
        {
            _itemsReceived = false;
            _currentReward = reward;
            StartCoroutine(WaitForOpenChest(reward));
        }
        
        public void CollectReward(WorldLevelDefinitionManager.RewardData reward)
        {
            _itemsReceived = false;
            // The delay below is the clip length plus 0.3 seconds; for a 1.2 second OpenChest clip
            // the chest swaps to its opened object at 1.5 seconds.
            var length = Utility.AnimationLength(_animatorChest, "OpenChest");
            _animatorChest.Play("OpenChest");
            _currentReward = reward;
            // The sequence holds no tweens, only a delay, so it acts as a timer whose OnComplete
            // runs after the clip has ended.
            _chestOpeningSequence = DOTween.Sequence();
            _chestOpeningSequence.SetDelay(length + 0.3f);
            _chestOpeningSequence.OnComplete(() =>
            {
                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxOpenRewardBox);
                _chestObjectOpened.SetActive(true);
                _chestObjectClosed.SetActive(false);
                // A bonus skin only shows when the reward allows one and SkinManager actually
                // returns a skin.
                if (reward.CanGetBonusSkin)
                {
                    var bonusSkin = Manager<SkinManager>.Instance.GetRandomBonusSkin();
                    if (bonusSkin != null)
                    {
                        var skin = Instantiate(_skinReceivePrefab);
                        // Parented to the start anchor at its position with unit scale, so all
                        // rewards begin stacked at the same point before they jump.
                        skin.transform.SetParent(_positionToStartFrom);
                        skin.transform.position = _positionToStartFrom.transform.position;
                        skin.transform.localScale = new Vector3(1, 1, 1);
                        // The prefab must have the layered base, socket and eye images nested
                        // under child 3, a button at child 0 and a text at child 2.
                        var baseImage = skin.transform.GetChild(3).GetChild(0).GetComponent<Image>();
                        var socketImage = baseImage.transform.GetChild(0).GetComponent<Image>();
                        var eyeImage = socketImage.transform.GetChild(0).GetComponent<Image>();
                        baseImage.sprite = Manager<SkinManager>.Instance.GetSprite(bonusSkin.Skin.BaseSprite, SkinManager.SpriteResolution.MIDRES);
                        baseImage.SetNativeSize();
                        socketImage.sprite = Manager<SkinManager>.Instance.GetSprite(bonusSkin.Skin.SocketSprite, SkinManager.SpriteResolution.MIDRES);
                        socketImage.SetNativeSize();
                        eyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(bonusSkin.Skin.EyeSprite, SkinManager.SpriteResolution.MIDRES);
                        eyeImage.SetNativeSize();
                        // The stored colors are hex without the leading '#', which
                        // TryParseHtmlString needs; the parse result is not checked.
                        ColorUtility.TryParseHtmlString("#" + bonusSkin.Skin.BaseColor, out var baseColor);
                        ColorUtility.TryParseHtmlString("#" + bonusSkin.Skin.SocketColor, out var socketColor);
                        ColorUtility.TryParseHtmlString("#" + bonusSkin.Skin.EyeColor, out var eyeColor);
                        baseImage.color = baseColor;
                        socketImage.color = socketColor;
                        eyeImage.color = eyeColor;
                        // Tapping the displayed skin opens the equip screen for that skin.
                        skin.transform.GetChild(0).GetComponent<Button>().onClick.AddListener((() =>
                        {
                            SetNewSkin(bonusSkin.Id);
                        }));
                        skin.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = bonusSkin.Id;
                        _itemsToGive.Add(RewardType.BonusSkin, skin);    
                    }
                }

                // Coins and batteries only get a display object when their amount is positive; a
                // reward of zero coins shows no coin box.
                if (reward.NumberCoins > 0)
                {
                    var boxObject = Instantiate(_coinReceivePrefab);
                    boxObject.transform.SetParent(_positionToStartFrom);
                    boxObject.transform.position = _positionToStartFrom.transform.position;
                    boxObject.transform.localScale = new Vector3(1, 1, 1);
                    _itemsToGive.Add(RewardType.Coins, boxObject);
                }

                if (reward.NumberBatteries > 0)
                {
                    var boxObject = Instantiate(_batteryReceivePrefab);
                    boxObject.transform.SetParent(_positionToStartFrom);
                    boxObject.transform.position = _positionToStartFrom.transform.position;
                    boxObject.transform.localScale = new Vector3(1, 1, 1);
                    _itemsToGive.Add(RewardType.Batteries, boxObject);
                }

                _continueButton.interactable = true;
                ShowReward();
            });
        }

        public void ShowReward()
        {
            // A new sequence replaces the finished opening timer; tweens appended below play one
            // after another.
            _chestOpeningSequence = DOTween.Sequence();
            // index picks the landing slot for each object, so _positionsToTweenTo needs at least
            // as many entries as spawned objects, which is at most three.
            var index = 0;
            
            // Currency is credited up front, before any jump, so killing the animation later
            // cannot lose it.
            Manager<EconomyManager>.Instance.IncreaseRoboCoins(_currentReward.NumberCoins, "Game",  "OpenChest");
            Manager<EconomyManager>.Instance.IncreaseBatteries(_currentReward.NumberBatteries);
            _itemsReceived = true;
            foreach (var item in _itemsToGive)
            {
                switch (item.Key)
                {
                    case RewardType.Coins:
                    {
                        item.Value.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "+ " +  _currentReward.NumberCoins.ToString();
                        // The coin label background is collapsed to zero width and grown back to
                        // this saved size over 0.4 seconds after the jump lands.
                        var startWidthBackground = item.Value.transform.GetChild(0).GetComponent<RectTransform>()
                            .sizeDelta;
                        item.Value.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta =
                            new Vector2(0, item.Value.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
                        // Jump power is random in -100..99, since int Random.Range excludes its
                        // maximum, with one jump lasting 0.8 seconds.
                        _chestOpeningSequence.Append(item.Value.transform
                            .DOJump(_positionsToTweenTo[index].transform.position, UnityEngine.Random.Range(-100, 100), 1, 0.8f)
                            .OnComplete(() =>
                            {
                                item.Value.transform.GetChild(0).GetComponent<RectTransform>().DOSizeDelta(startWidthBackground, 0.4f);  
                                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxOpenRewardItem);
                                item.Value.transform.GetChild(1).DOPunchScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).OnPlay(() =>
                                {
                                    // The animated coin count is capped at 30: a 50 coin reward
                                    // animates 30 items while still passing the full 50 as the
                                    // amount.
                                    UiAnimations.instance.AnimateReceiveItemVertical(_positionToStartFromCoinAndBattery.position,
                                        Mathf.Clamp(_currentReward.NumberCoins, 0, 30), UiAnimations.RewardItem.Coins, _currentReward.NumberCoins);
                                });
                            }));
                        break;
                    }
                    case RewardType.Batteries:
                    {
                        item.Value.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "+ " + _currentReward.NumberBatteries.ToString();
                        _chestOpeningSequence.Append(item.Value.transform
                            .DOJump(_positionsToTweenTo[index].transform.position, UnityEngine.Random.Range(-100, 100), 1, 0.8f)
                            .OnComplete(() =>
                            {
                                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxOpenRewardItem);
                            }));
                        break;
                    }
                    case RewardType.BonusSkin:
                    {
                        ReceiveAndSetupBonusSkinItem(item.Value);
                        _chestOpeningSequence.Append(item.Value.transform
                            .DOJump(_positionsToTweenTo[index].transform.position, UnityEngine.Random.Range(-100, 100), 1, 0.8f)
                            .OnComplete(() =>
                            {
                                Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxOpenRewardItem);
                            }));
                        break;
                    }
                }

                index++;
            }

            // OnKill also fires when the sequence completes, since DOTween kills finished tweens
            // by default; either way the continue button appears.
            _chestOpeningSequence.OnKill(() =>
            {
                _sequenceCompleted = true;
                _continueButton.gameObject.SetActive(true);
            });
        }

        private void SetNewSkin(string skinId)
        {
            // Opens the equip screen for the tapped skin and tells it which screen to return to.
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);
            // A chest opened on the map hands the map on, so the skin screen goes back there.
            var fromScreen = Manager<MenuManager>.Instance.PreviousScreen.Type == Extensions.ScreenType.LevelSelection ? Extensions.ScreenType.LevelSelection : Extensions.ScreenType.ReceiveReward;
            Manager<MenuManager>.Instance.ShowScreen(Extensions.ScreenType.EquipSkin);
            Manager<MenuManager>.Instance.GetCurrentScreenInfo().Screen.GetComponent<EquipSkinScreen>().SetDefaultInformation(fromScreen, skinId);
        }
        
        private void FastForwardAnimation()
        {
            // Jumps straight to the end state; KillAll stops every running DOTween tween,
            // including tweens owned by other objects, not only this screen's.
            DOTween.KillAll();
            if (!_itemsReceived)
            {
                Manager<EconomyManager>.Instance.IncreaseRoboCoins(_currentReward.NumberCoins, "Game", "OpenChest");
                Manager<EconomyManager>.Instance.IncreaseBatteries(_currentReward.NumberBatteries);
                _itemsReceived = true;
            }
            _sequenceCompleted = true;
            _continueButton.gameObject.SetActive(true);

            _chestObjectOpened.SetActive(true);
            _chestObjectClosed.SetActive(false);
            var index = 0;
            foreach (var item in _itemsToGive)
            {
                // Slots are assigned in enumeration order, the same way ShowReward assigns its
                // indices.
                item.Value.transform.position = _positionsToTweenTo[index].transform.position;
                switch (item.Key)
                {
                    case RewardType.BonusSkin:
                        break;
                    case RewardType.Coins:
                        item.Value.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "+ " + _currentReward.NumberCoins.ToString();
                        // Labels get a fixed width of 100 here rather than the width saved in
                        // ShowReward.
                        item.Value.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(100, item.Value.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
                        break;
                    case RewardType.Batteries:
                        item.Value.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "+ " + _currentReward.NumberBatteries.ToString();
                        item.Value.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(100, item.Value.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y);
                        break;
                }

                index++;
            }
        }

        public void SkipSequence()
        {
            // Leaves for the map at once, stopping the chain and every object's own tweens first.
            _chestOpeningSequence.Kill();
            foreach (var item in _itemsToGive)
            {
                item.Value.transform.DOKill();
            }
            // Credits currency only if ShowReward has not already done so.
            if (!_itemsReceived)
            {
                Manager<EconomyManager>.Instance.IncreaseRoboCoins(_currentReward.NumberCoins, "Game", "OpenChest");
                Manager<EconomyManager>.Instance.IncreaseBatteries(_currentReward.NumberBatteries);
            }
            Manager<MenuManager>.Instance.ShowScreen(Extensions.ScreenType.LevelSelection);
        }

        public void BtnContinue()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);
            Continue();
        }

        private void Continue()
        {
            // A press during the animation only fast-forwards it; a press after the animation has
            // ended leaves the screen.
            if (!_sequenceCompleted)
            {
                FastForwardAnimation();
                return;
            }
            // A chest opened on the map goes back to the map; one shown right after a completed
            // level goes on to its completed screen.
            Manager<MenuManager>.Instance.ShowScreen(Manager<MenuManager>.Instance.PreviousScreen.Type == Extensions.ScreenType.LevelSelection ? Extensions.ScreenType.LevelSelection : Extensions.ScreenType.LevelCompleted);
        }

        private void ReceiveAndSetupBonusSkinItem(GameObject bonusSkin)
        {
        }


    }
}
