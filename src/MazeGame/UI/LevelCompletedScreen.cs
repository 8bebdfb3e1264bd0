/*
 * Runs the end-of-level screen: each time it is enabled it shows the player type, draws the
 * current skin and plays a DOTween sequence that pops in one star per star earned, or one coin per
 * star in bonus play. Each pop-in plays a sound and fires a pair of confetti cannons. After the
 * last pop-in, a better star count is saved to StarManager, bonus coins are paid out, and a
 * coroutine leaves the screen one second later. SetCorrectValues resets icons, colours and holders
 * to their start state, and the pop-in relies on it having left the icons at zero scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using DG.Tweening;
using static MazeGame.Core.ActiveLevel;
using MazeGame.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    
    /// <summary>
    /// Screen shown at the end of a level; the star and coin sequences read the active level,
    /// StarManager and the battery through the Manager singletons each time they run.
    /// </summary>
    public class LevelCompletedScreen : ScreenBase
    {
        [SerializeField] private DebugFinishEndLevelPanel _pnlDebugFinishedLevel;
        [SerializeField] private UiAnimations             _uiAnimations;

        [SerializeField] private GameObject _holderCoins;
        [SerializeField] private GameObject _holderStars;

        /// <summary>
        /// Index i stands for the (i+1)-th star of the run; each icon's parent is a holder that
        /// must carry its own Image, because alpha is set on both the icon and its parent.
        /// </summary>
        [SerializeField] private GameObject[] _coinIcons;
        /// <summary>
        /// Same layout as the coin icons; the parents are the holders that are scaled, hidden,
        /// moved and passed to AnimateStarsReceive.
        /// </summary>
        [SerializeField] private GameObject[] _starIcons;

        [SerializeField] private Transform _parentstarIcons;
        [SerializeField] private RectTransform _endPositionStars;

        [SerializeField] private RectTransform _positionMouthBig;
        [SerializeField] private RectTransform _positionMouthSmall;

        [SerializeField] private GameObject _textBox;

        [SerializeField] private Image _baseImage;
        [SerializeField] private Image _socketImage;
        [SerializeField] private Image _eyeImage;
        [SerializeField] private Image _mouthImage;

        [SerializeField] private TextMeshProUGUI _textPlayerType;

        [Header("Particles")]
        [SerializeField] private List<ParticleSystem> _confettiCannons;

        [Header("Background")] [SerializeField]
        private Image _backgroundImage;

        [SerializeField] private Sprite _backgroundSpriteBonus;
        [SerializeField] private Sprite _backgroundSpriteNormal;

        /// <summary>
        /// Holds the star holders' world positions as laid out in the scene. It has room for three,
        /// so the star icon array must not have more entries.
        /// </summary>
        private Vector3[] _startPositionsStarParents = new Vector3[3];

        private void Awake()
        {
            // Runs before any star sequence has moved a holder, so these are the untouched layout
            // positions that SetCorrectValues restores.
            for (int i = 0; i < _starIcons.Length; i++)
            {
                _startPositionsStarParents[i] = _starIcons[i].transform.parent.position;
            }
        }

        void Start()
        {
            // Only x changes, alternating Screen.width and 0, so each pair has one cannon on each
            // side; y is kept from the scene.
            _confettiCannons[0].transform.position = new Vector2(Screen.width , _confettiCannons[0].transform.position.y);
            _confettiCannons[1].transform.position = new Vector2(0 , _confettiCannons[1].transform.position.y);
            _confettiCannons[2].transform.position = new Vector2(Screen.width , _confettiCannons[2].transform.position.y);
            _confettiCannons[3].transform.position = new Vector2(0 , _confettiCannons[3].transform.position.y);
            _confettiCannons[4].transform.position = new Vector2(Screen.width , _confettiCannons[4].transform.position.y);
            _confettiCannons[5].transform.position = new Vector2(0 , _confettiCannons[5].transform.position.y);
        }

        private void OnEnable()
        {
            // All three steps run on every enable, so replaying the screen rebuilds the label, the
            // skin and the animation from the level's current state.
            SetDebugInformation();
            ShowCurrentPlayer();

            StartAnimationSequenceStars();
        }

        private void SetDebugInformation()
        {
            _textPlayerType.text = $"Player type : {Manager<LevelManager>.Instance.CurrentActiveLevel.UserInteractionType.ToString()}";
        }

        /// <summary>
        /// Puts the screen back to its pre-animation state for the active level's play mode; the
        /// sequences expect icons at zero scale and full alpha, which this method sets.
        /// </summary>
        public void SetCorrectValues()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == LevelPlayMode.Bonus)
            {
                _backgroundImage.sprite = _backgroundSpriteBonus;
            }
            else
            {
                _backgroundImage.sprite = _backgroundSpriteNormal;
            }
            
            // While index 0 is still Vector3.zero, Awake has not recorded the positions yet, and
            // restoring them would move every holder to the origin.
            if (_startPositionsStarParents[0] != Vector3.zero)
            {
                for (int i = 0; i < _starIcons.Length; i++)
                {
                    // Undoes what the star sequence leaves behind: holders shrunk to zero and
                    // deactivated, moved, and drawn with lowered alpha.
                    _starIcons[i].transform.parent.localScale = Vector3.one;
                    _starIcons[i].transform.parent.gameObject.SetActive(true);
                    _starIcons[i].transform.parent.position = _startPositionsStarParents[i];
                    _starIcons[i].transform.parent.SetParent(_parentstarIcons);

                    var starImageColor = _starIcons[i].GetComponent<Image>().color;
                    var starHolderImageColor = _starIcons[i].transform.parent.GetComponent<Image>().color;
                    
                    // Only alpha is reset to 1; the rgb values are read back so the tint set in
                    // the scene is kept.
                    _starIcons[i].GetComponent<Image>().color = new Color(starImageColor.r, starImageColor.g, starImageColor.b, 1);
                    _starIcons[i].transform.parent.GetComponent<Image>().color = new Color(starHolderImageColor.r, starHolderImageColor.g, starHolderImageColor.b, 1);
                }
            }

            _textBox.SetActive(false);
            
            // Only one holder group is visible per mode: coins for bonus play, stars otherwise.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == LevelPlayMode.Bonus)
            {
                _holderCoins.SetActive(true);
                _holderStars.SetActive(false);

                for (int i = 0; i < _coinIcons.Length; i++)
                {
                    // Zero scale is the start value for the DOScale-to-one pop-in in
                    // AnimationSequenceBonusCoins.
                    _coinIcons[i].transform.localScale = Vector3.zero;
                    
                    var imageColor = _coinIcons[i].GetComponent<Image>().color;
                    var holderImageColor = _coinIcons[i].transform.parent.GetComponent<Image>().color;
                    
                    _coinIcons[i].GetComponent<Image>().color = new Color(imageColor.r, imageColor.g, imageColor.b, 1);
                    _coinIcons[i].transform.parent.GetComponent<Image>().color = new Color(holderImageColor.r, holderImageColor.g, holderImageColor.b, 1);
                }
            }
            else
            {
                _holderCoins.SetActive(false);
                _holderStars.SetActive(true);

                for (int i = 0; i < _starIcons.Length; i++)
                {
                    _starIcons[i].transform.localScale = Vector3.zero;
                }
            }

            // The debug panel is filled only in beta builds; the battery percentage is passed
            // multiplied by 100.
            if (AppSettings.IsRunningAsBeta)
            {
                var level = Manager<LevelManager>.Instance.CurrentActiveLevel;
                SetDebugPanelInformation(level.MovesUsed, level.TimeUsed, level.HudBattery.EnergyPercentage * 100, level.Properties.TotalEnergy);
            }
        }

        private void ShowCurrentPlayer()
        {
            // Each of the four layers gets its high-resolution sprite, then SetNativeSize so the
            // Image takes that sprite's pixel size.
            SkinData playerSkinData = Manager<SkinManager>.Instance.GetCurrentSkin();
            
            _baseImage.sprite = Manager<SkinManager>.Instance.GetSprite(playerSkinData.Skin.BaseSprite, SkinManager.SpriteResolution.HIRES);
            _baseImage.SetNativeSize();

            _socketImage.sprite = Manager<SkinManager>.Instance.GetSprite(playerSkinData.Skin.SocketSprite, SkinManager.SpriteResolution.HIRES);
            _socketImage.SetNativeSize();
            
            _eyeImage.sprite = Manager<SkinManager>.Instance.GetSprite(playerSkinData.Skin.EyeSprite, SkinManager.SpriteResolution.HIRES);
            _eyeImage.SetNativeSize();
            
            _mouthImage.sprite = Manager<SkinManager>.Instance.GetSprite(playerSkinData.Skin.MouthSprite, SkinManager.SpriteResolution.HIRES);
            _mouthImage.SetNativeSize();

            // Skin colours are stored without a leading '#', so one is prepended for the HTML
            // colour parser; the parse results are not checked.
            ColorUtility.TryParseHtmlString("#" + playerSkinData.Skin.BaseColor, out Color baseColor);
            ColorUtility.TryParseHtmlString("#" + playerSkinData.Skin.SocketColor, out Color socketColor);
            ColorUtility.TryParseHtmlString("#" + playerSkinData.Skin.EyeColor, out Color eyeColor);
            ColorUtility.TryParseHtmlString("#" + playerSkinData.Skin.MouthColor, out Color mouthColor);

            _baseImage.color = baseColor;
            _socketImage.color = socketColor;
            _eyeImage.color = eyeColor;
            _mouthImage.color = mouthColor;

            // Exactly one mouth sprite, matched by its asset name, uses the small mouth anchor;
            // every other mouth uses the big one.
            if (_mouthImage.sprite.name == "player-eye-mouth-happy-5")
            {
                _mouthImage.rectTransform.position = _positionMouthSmall.position;
            }
            else
            {
                _mouthImage.rectTransform.position = _positionMouthBig.position;
            }
        }

        /// <summary>
        /// star is 1 to 3 and picks a cannon pair; any other value fires nothing.
        /// </summary>
        private void FireConfettiCannons(int star)
        {
            switch (star)
            {
                case 1:
                    _confettiCannons[0].Play();
                    _confettiCannons[1].Play();
                    break;
                case 2:
                    _confettiCannons[2].Play();
                    _confettiCannons[3].Play();
                    break;
                case 3:
                    _confettiCannons[4].Play();
                    _confettiCannons[5].Play();
                    break;
            }
        }
        
        public void StartAnimationSequenceStars()
        {
            // Number of stars earned in this run, from the battery. It sizes both the holder array
            // and the number of tweens appended.
            int starAmount = Manager<LevelManager>.Instance.CurrentActiveLevel.HudBattery.CurrentStarAmount();
            RectTransform[] animatedStars = new RectTransform[starAmount];
            
            Sequence mySequence = DOTween.Sequence();
            mySequence.SetDelay(0.5f);

            // Bonus play takes the coin path instead, and the star sequence built above stays
            // empty.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == LevelPlayMode.Bonus)
            {
                AnimationSequenceBonusCoins();
                return;
            }
            
            for (int i = 0; i < animatedStars.Length; i++)
            {
                // A for-loop variable is shared across iterations, so each callback needs this
                // copy; without it every lambda would see the final value of i.
                int indexer = i;
                // Stars the level already had before this run are dimmed to half alpha with a
                // clear holder, so only new ones look full. Example: stored 2, earned 3 gives
                // stars 0 and 1 dimmed and star 2 full.
                if (Manager<StarManager>.Instance.GetStarAmountLevel(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr) >= indexer + 1)
                {
                    var starImageColor = _starIcons[indexer].GetComponent<Image>().color;
                    var starHolderImageColor = _starIcons[indexer].transform.parent.GetComponent<Image>().color;
                    
                    _starIcons[indexer].transform.parent.GetComponent<Image>().color = new Color(starHolderImageColor.r, starHolderImageColor.g, starHolderImageColor.b, 0f);
                    _starIcons[indexer].GetComponent<Image>().color = new Color(starImageColor.r, starImageColor.g, starImageColor.b, 0.5f);
                }
                
                animatedStars[indexer] =
                    _starIcons[indexer].transform.parent.GetComponent<RectTransform>();

                // Appended tweens play one after another, each a 0.25 s overshooting grow from the
                // zero scale set in SetCorrectValues.
                mySequence.Append(_starIcons[indexer].transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).OnPlay(() =>
                {
                    // The index picks a rising sound and the matching cannon pair, so the first
                    // star fires pair 1, the second pair 2, and so on.
                    switch (indexer)
                    {
                        case 0:
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxReceiveStarLow);
                            FireConfettiCannons(1);
                            break;
                        case 1:
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxReceiveStar);
                            FireConfettiCannons(2);
                            break;
                        case 2:
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxReceiveStarHigh);
                            FireConfettiCannons(3);
                            break;
                    }
                }).OnComplete(() =>
                {
                    // Only the last appended tween finishes the sequence, so the end steps run
                    // once.
                    if (indexer == starAmount - 1)
                    {
                        if (starAmount < 3)
                        {
                            // Holders for stars not earned shrink over 0.3 s and are then
                            // deactivated. Example: starAmount 1 hides holders 1 and 2.
                            for (int j = starAmount; j < 3; j++)
                            {
                                int hideIndex = j;
                                _starIcons[hideIndex].transform.parent.DOScale(0, 0.3f).OnComplete(() =>
                                {
                                    // This callback fires 0.3 s later, so the array and the entry
                                    // are checked again before use.
                                    if (_starIcons != null && hideIndex < _starIcons.Length && _starIcons[hideIndex] != null)
                                    {
                                        _starIcons[hideIndex].transform.parent.gameObject.SetActive(false);
                                    }

                                });
                            }
                        }
                        _uiAnimations.AnimateStarsReceive(animatedStars, _endPositionStars);
                        // The stars are kept when better than the stored ones, and the screen moves
                        // on as the bonus path below does.
                        int levelNr = Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr, bonusNr = Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr;
                        // The stored count only rises: earning 2 on a level stored at 3 saves
                        // nothing.
                        if (Manager<StarManager>.Instance.GetStarAmountLevel(levelNr, bonusNr) < starAmount)
                        {
                            Manager<StarManager>.Instance.SetStarAmountLevel(levelNr, bonusNr, starAmount);
                        }
                        StartCoroutine(WaitToGoLevelSelection());
                    }
                }));
            }
        }

        private void AnimationSequenceBonusCoins()
        {
            // Bonus play uses the star count too: one coin icon per star earned.
            int starAmount = Manager<LevelManager>.Instance.CurrentActiveLevel.HudBattery.CurrentStarAmount();
            
            Sequence mySequence = DOTween.Sequence();

            // Counts coins earned for the first time. It is captured by every callback rather than
            // copied, so their increments add up for the payout in the last callback.
            int coinMultiplier = 0;
            
            for (int i = 0; i < starAmount; i++)
            {
                int indexer = i;

                // Read while the sequence is built, before any callback saves, so this dims the
                // coins earned in earlier runs.
                if (Manager<StarManager>.Instance.GetStarAmountLevel(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr) >= indexer + 1)
                {
                    var imageColor = _coinIcons[indexer].GetComponent<Image>().color;
                    var holderImageColor = _coinIcons[indexer].transform.parent.GetComponent<Image>().color;
                    
                    _coinIcons[indexer].GetComponent<Image>().color = new Color(imageColor.r, imageColor.g, imageColor.b, 0.5f);
                    _coinIcons[indexer].transform.parent.GetComponent<Image>().color = new Color(holderImageColor.r, holderImageColor.g, holderImageColor.b, 0f);
                }

                mySequence.Append(_coinIcons[indexer].transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutSine).OnPlay(() =>
                {
                    switch (indexer)
                    {
                        case 0:
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxReceiveStarLow);
                            FireConfettiCannons(1);
                            break;
                        case 1:
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxReceiveStar);
                            FireConfettiCannons(2);
                            break;
                        case 2:
                            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxReceiveStarHigh);
                            FireConfettiCannons(3);
                            break;
                    }
                }).OnComplete(() =>
                {
                    // Read again at each completion, after earlier callbacks may have raised the
                    // stored count by one each. Example: stored 1, earned 3: coin 0 is skipped,
                    // coins 1 and 2 each save indexer+1 and add to coinMultiplier.
                    if (Manager<StarManager>.Instance.GetStarAmountLevel(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr) < indexer + 1)
                        {
                            // Each new coin starts a reward animation from its icon position, and
                            // its 20 coins are paid with the others in the last callback.
                            _uiAnimations.AnimateReceiveItemVertical(_coinIcons[indexer].transform.position, 20, UiAnimations.RewardItem.Coins, 20);
                            Manager<StarManager>.Instance.SetStarAmountLevel(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr, indexer + 1);
                            coinMultiplier += 1;
                        }
                        
                        if (indexer == starAmount - 1)
                        {
                            if (coinMultiplier > 0)
                            {
                                // One payout for all new coins: with two new coins this is 2 * 20
                                // = 40.
                                Manager<EconomyManager>.Instance.IncreaseRoboCoins(coinMultiplier * 20, "Game", "BonusLevelCompleted");
                            }

                            // With 0 stars no tween is added, so this is never reached.
                            StartCoroutine(WaitToGoLevelSelection());
                        }
                }));
            }
        }
        
        IEnumerator WaitToGoLevelSelection()
        {
            // WaitForSeconds uses scaled time, so the pause stretches if Time.timeScale is
            // lowered.
            yield return new WaitForSeconds(1f);

            // Test levels go straight to the next test level and skip every menu.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == LevelPlayMode.TestLevel)
            {
                Manager<LevelManager>.Instance.StartNextTestLevel();
            }
            else
            {
                // Only a remote flow value of "levelselection", compared after trimming and
                // lowercasing, leads back to level selection, and never in beta builds; everything
                // else shows the level-completed popup.
                if(RemoteSettings.Settings.LevelCompleteFlow.Trim().ToLower() == "levelselection" && !AppSettings.IsRunningAsBeta)
                {
                    Debug.Log($"Goto levelselection from end of level (completed)");
                    Manager<MenuManager>.Instance.ShowScreen(Util.Extensions.ScreenType.LevelSelection);
                    // Receives the bonus number before the level number, together with the restart
                    // flag of the active level.
                    Manager<LevelManager>.Instance.GoBackToLevelSelectionFromLevel(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr, Manager<LevelManager>.Instance.CurrentActiveLevelIsRestarted);
                    // The promo popup is checked only on the level-selection path, after the
                    // screen switch.
                    if (Manager<MenuManager>.Instance.CanShowPromoPopUp())
                    {
                        Manager<MenuManager>.Instance.ShowPromoPopup(Util.Extensions.PromoMomentType.CompleteLevel);
                    }
                }
                else
                {
                    Manager<MenuManager>.Instance.ShowPopUp(Util.Extensions.PopUpType.LevelCompleted);
                }
            }
        }

        public void SetDebugPanelInformation(int moves, float time, float now, float start)
        {
            // The panel is shown or hidden on each call according to the beta flag, and then
            // filled with the values passed in.
            _pnlDebugFinishedLevel.gameObject.SetActive(AppSettings.IsRunningAsBeta);
            _pnlDebugFinishedLevel.ShowInformation(moves, time, now, start);
        }
    }
}
