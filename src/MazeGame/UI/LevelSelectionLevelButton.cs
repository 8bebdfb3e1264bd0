/*
 * Shows one level on the level-selection screen and switches its look between locked, skipped,
 * finished (with a star sprite chosen by the star count) and playable, by swapping the button
 * sprite and text colour. Unlock runs a shrink, swap and grow tween; when it completes, the button
 * leaves MenuManager's animating list and starts the glow loop in PlayPlayableAnimation. The glow
 * loop restarts itself until StopUnlockAnimation kills the tweens, and Skip and Finish call
 * StopUnlockAnimation first. For the button that starts the bonus track, SetIsBonusStartTrack
 * wires up a star counter that is refreshed from a LevelManager event. Once enough stars are
 * collected, the counter starts the path animation in the normal-button subclass.
 */
using System.Collections.Generic;
using DG.Tweening;
using General.Util;
using MazeGame.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    /// <summary>
    /// LevelNr and BonusNr are passed to StarManager in Finish, and a BonusNr above zero selects
    /// the bonus star sprites.
    /// </summary>
    public class LevelSelectionLevelButton : MonoBehaviour
    {
        public int LevelNr { get; set; }
        public int BonusNr { get; set; }
        public int RegionNr { get; set; }
        /// <summary>
        /// PlayPlayableAnimation sets this true and StopUnlockAnimation sets it false; OnEnable
        /// reads it to restart the glow after the object was disabled.
        /// </summary>
        public bool IsActivated { get; set; }

        /// <summary>
        /// Set true by Finish and by PlayPlayableAnimation.
        /// </summary>
        public bool IsAlreadyUnlocked { get; set; }

        /// <summary>
        /// Once true, UpdateStarNeededLevel no longer starts the path animation to the bonus track,
        /// so it plays at most once per button from there.
        /// </summary>
        public bool BonusLevelsAreUnlocked { get; set; }

        [SerializeField]
        private Sprite _lockedSprite;

        [SerializeField]
        private Sprite _skippedSprite;

        [SerializeField]
        private Sprite _finishedSprite;

        [SerializeField]
        private Sprite _finishedSprite1Star;

        [SerializeField]
        private Sprite _finishedSprite2Star;

        [SerializeField]
        private Sprite _finishedSprite3Star;

        /// <summary>
        /// Bonus star sprites replace the normal star sprites in Finish whenever BonusNr is above
        /// zero.
        /// </summary>
        [SerializeField]
        private Sprite _finishedSprite1BonusStar;

        [SerializeField]
        private Sprite _finishedSprite2BonusStar;

        [SerializeField]
        private Sprite _finishedSprite3BonusStar;

        [SerializeField]
        private Sprite _playableSprite;

        [SerializeField]
        private Color _lockedColor;

        [SerializeField]
        private Color _unlockedColor;

        [SerializeField]
        private Image _buttonImage;

        [SerializeField]
        private TextMeshProUGUI _buttonText;

        /// <summary>
        /// Glow images that grow and fade one after another in the playable loop; Lock,
        /// DisableButton and StopUnlockAnimation hide them.
        /// </summary>
        [SerializeField]
        private Image[] _glowSprites;

        /// <summary>
        /// Glow images scale from 1 up to this factor during each loop pass.
        /// </summary>
        private const float SIZE_GLOW_ANIMATION = 2f;
        private const float UNLOCK_ANIMATION_TIME_IN_SECONDS = 1f;
        /// <summary>
        /// Punch strength used for both the image and the text in PlayPlayableAnimation.
        /// </summary>
        private const float SIZE_SCALE_IMAGE_BUTTON = 0.1f;
        /// <summary>
        /// Tag of the child object that UpdateStarNeededLevel treats as the first bonus button.
        /// </summary>
        private const string TAG_BTN_BONUS = "LsBonusBtn";

        /// <summary>
        /// These three are assigned only in SetIsBonusStartTrack, so UpdateStarNeededLevel must not
        /// run before it.
        /// </summary>
        private TextMeshProUGUI textStarsNeeded;
        private Image imageLockStarsLabel;
        private Sprite unlockedLockIcon;

        /// <summary>
        /// After PlayPlayableAnimation has run once, the completion callback in PlayUnlockAnimation
        /// skips both the list removal and the glow start.
        /// </summary>
        private bool isAnimatingUnlocked = false;

        /// <summary>
        /// Virtual so that the normal-button subclass can add its floating motion. Stopping before
        /// playing keeps old glow tweens from stacking on top of the new loop.
        /// </summary>
        public virtual void OnEnable()
        {
            if (IsActivated)
            {
                StopUnlockAnimation();
                PlayPlayableAnimation();
            }
        }

        /// <summary>
        /// Stored as a percentage from 0 to 100 and divided by 100 in UpdateStarNeededLevel.
        /// </summary>
        private float percentageNeededUnlockBonus;

        /// <summary>
        /// Set the icons and information of the button if it's the bonus starter track.
        /// </summary>
        public void SetIsBonusStartTrack(float percentageNeeded, Sprite unlockSprite)
        {
            // The star counter text and the lock image are found by a fixed child path (0, 2, 0,
            // then 0 or 1), so the prefab hierarchy must match it. Subscribing lets the counter
            // refresh when the player returns to level selection.
            unlockedLockIcon = unlockSprite;
            percentageNeededUnlockBonus = percentageNeeded;
            Manager<LevelManager>.Instance.OnBackToLevelSelectionButtonInfoEvent += UpdateStarNeededLevel;
            this.textStarsNeeded = this.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
            this.imageLockStarsLabel = this.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(1).GetComponent<Image>();
            UpdateStarNeededLevel();
        }

        ///<summary>
        /// Update the amount of stars you need for a level.
        /// </summary>
        public void UpdateStarNeededLevel()
        {
            // Each level up to this one counts 3 possible stars, scaled by the percentage and
            // truncated. For example, LevelNr 10 at 60 gives 10*3*0.6 = 18 stars, and LevelNr 7 at
            // 50 gives 10.5, which truncates to 10.
            int amountOfStarsNeeded = (int)(this.LevelNr * 3 * (percentageNeededUnlockBonus / 100.0f));
            int starAmount = Manager<StarManager>.Instance.GetAllReceivedStars();
            textStarsNeeded.text = starAmount + "/" + amountOfStarsNeeded;
            if (starAmount >= amountOfStarsNeeded)
            {
                // The path animation starts only the first time the threshold is met, and only if
                // the player has already unlocked a level beyond this one. Otherwise the label
                // just turns green.
                if (!BonusLevelsAreUnlocked && LevelNr < UserDataManager.MaximumUnlockedLevel)
                {
                    // Searches this button's own direct children, so at least one child must carry
                    // the bonus tag, or indexing the empty list throws.
                    var btn = GetItemsFromParent(TAG_BTN_BONUS, gameObject)[0];
                    BonusLevelsAreUnlocked = true;
                    // This needs a LevelSelectionNormalLevelButton on the same object; the path
                    // animation gets 3 seconds.
                    this.GetComponent<LevelSelectionNormalLevelButton>().AnimatePathToFirstBonusLevelButton(3f, btn);
                }
                textStarsNeeded.color = Color.green;
                imageLockStarsLabel.sprite = unlockedLockIcon;
                imageLockStarsLabel.color = Color.green;
            }
            else
            {
                textStarsNeeded.color = Color.red;
                imageLockStarsLabel.color = Color.red;
            }
        }

        ///<summary>
        /// Locks the specific button.
        /// </summary>
        public void Lock()
        {
            _buttonText.color = _lockedColor;

            for (int i = 0; i < _glowSprites.Length; i++)
            {
                _glowSprites[i].gameObject.SetActive(false);
            }

            _buttonImage.sprite = _lockedSprite;
            // The state sprites can differ in size, so every sprite swap is followed by
            // SetNativeSize.
            _buttonImage.SetNativeSize();
        }

        ///<summary>
        /// Sets the level name of the button.
        /// </summary>
        public void SetLevelName(string levelName)
        {
            _buttonText.text = levelName;
        }

        ///<summary>
        /// Unlocks the specific button.
        /// </summary>
        public void Unlock(float animationTime)
        {
            PlayUnlockAnimation(animationTime);
        }

        ///<summary>
        /// Disables the button.
        /// </summary>
        public void DisableButton()
        {
            _buttonImage.gameObject.SetActive(false);

            for (int i = 0; i < _glowSprites.Length; i++)
            {
                _glowSprites[i].gameObject.SetActive(false);
            }

            _buttonText.gameObject.SetActive(false);
        }

        ///<summary>
        /// Skips the button.
        /// </summary>
        public void Skip()
        {
            StopUnlockAnimation();
            _buttonText.color = _unlockedColor;
            _buttonImage.sprite = _skippedSprite;
            _buttonImage.SetNativeSize();
        }

        ///<summary>
        /// Finishes the button.
        /// </summary>
        public void Finish()
        {
            // The star badge is the first child of the button image and must have an Image. A star
            // count of 1 or 2 picks the matching sprite, and any other count, including 0 or 3,
            // falls to the three-star sprite.
            IsAlreadyUnlocked = true;
            StopUnlockAnimation();
            _buttonText.color = _unlockedColor;
            _buttonImage.sprite = _finishedSprite;
            _buttonImage.transform.GetChild(0).gameObject.SetActive(true);
            if (BonusNr > 0)
            {
                if (Manager<StarManager>.Instance.GetStarAmountLevel(LevelNr, BonusNr) == 1)
                {
                    _buttonImage.transform.GetChild(0).GetComponent<Image>().sprite = _finishedSprite1BonusStar;
                }
                else if (Manager<StarManager>.Instance.GetStarAmountLevel(LevelNr, BonusNr) == 2)
                {
                    _buttonImage.transform.GetChild(0).GetComponent<Image>().sprite = _finishedSprite2BonusStar;
                }
                else
                {
                    _buttonImage.transform.GetChild(0).GetComponent<Image>().sprite = _finishedSprite3BonusStar;
                }
            }
            else
            {
                if (Manager<StarManager>.Instance.GetStarAmountLevel(LevelNr, BonusNr) == 1)
                {
                    _buttonImage.transform.GetChild(0).GetComponent<Image>().sprite = _finishedSprite1Star;
                }
                else if (Manager<StarManager>.Instance.GetStarAmountLevel(LevelNr, BonusNr) == 2)
                {
                    _buttonImage.transform.GetChild(0).GetComponent<Image>().sprite = _finishedSprite2Star;
                }
                else
                {
                    _buttonImage.transform.GetChild(0).GetComponent<Image>().sprite = _finishedSprite3Star;
                }
            }
            _buttonImage.SetNativeSize();
            _buttonImage.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
        }

        ///<summary>
        /// Plays the animation where the button is locked.
        /// </summary>
        public void PlayIsLockedAnimation()
        {
            // DOKill(true) completes any running tween first, so the shake (0.2 s, strength 0.25,
            // vibrato 10, randomness 0) starts from the finished scale.
            _buttonImage.GetComponent<RectTransform>().DOKill(true);
            _buttonImage.GetComponent<RectTransform>().DOShakeScale(0.2f, 0.25f, 10, 0, true);
        }

        ///<summary>
        /// Plays the animation where the button is unlocked.
        /// </summary>
        private void PlayUnlockAnimation(float animationTime)
        {
            // The animation runs in two halves: the image shrinks to 0.35, switches to the
            // playable sprite, then grows back. For example, an animationTime of 0.5 gives two
            // 0.25 s tweens. If a tween is killed (for example by StopUnlockAnimation), OnKill
            // puts the scale back to one.
            _buttonImage.transform.DOScale(new Vector3(0.35f, 0.35f, 0.35f), animationTime / 2).SetEase(Ease.Linear).OnComplete(() => {
                _buttonImage.sprite = _playableSprite;
                _buttonImage.SetNativeSize();
                _buttonImage.transform.DOScale(Vector3.one, animationTime / 2).SetEase(Ease.Linear).OnKill(() => {
                    _buttonImage.transform.localScale = Vector3.one;
                }).OnComplete(() => {
                    if (!isAnimatingUnlocked)
                    {
                        Manager<MenuManager>.Instance.AnimatingLevelSelectionItems.Remove(gameObject);
                        PlayPlayableAnimation();
                    }
                });
            });

            // The text shrinks in parallel with the image and takes the unlocked colour at the
            // midpoint, so both return to full size together.
            _buttonText.transform.DOScale(new Vector3(0.35f, 0.35f, 0.35f), animationTime / 2).SetEase(Ease.Linear).OnKill(() => {
                _buttonText.transform.localScale = Vector3.one;
            }).OnComplete(() => {
                _buttonText.color = _unlockedColor;
                _buttonText.transform.DOScale(Vector3.one, animationTime / 2).SetEase(Ease.Linear);
            });
        }

        ///<summary>
        /// Plays the animation where the button glows.
        /// </summary>
        public void PlayPlayableAnimation()
        {
            IsActivated = true;
            IsAlreadyUnlocked = true;
            // From this point on, a late completion of PlayUnlockAnimation does not start a second
            // glow loop.
            isAnimatingUnlocked = true;

            for (int i = 0; i < _glowSprites.Length; i++)
            {
                _glowSprites[i].gameObject.SetActive(true);
                _glowSprites[i].transform.localScale = Vector3.one;
                // A zero-duration fade restores full alpha at once, because the previous pass
                // ended with every glow faded to 0.
                _glowSprites[i].DOFade(1, 0.0f);
            }

            _buttonText.transform.localScale = Vector3.one;
            _buttonImage.transform.localScale = Vector3.one;

            // A one-second punch with vibrato 0 and elasticity 0, started after 0.05 s, pulses the
            // button once per loop pass.
            _buttonImage.transform.DOPunchScale(new Vector3(SIZE_SCALE_IMAGE_BUTTON, SIZE_SCALE_IMAGE_BUTTON, SIZE_SCALE_IMAGE_BUTTON), 1, 0, 0f).SetDelay(0.05f);
            _buttonText.transform.DOPunchScale(new Vector3(SIZE_SCALE_IMAGE_BUTTON, SIZE_SCALE_IMAGE_BUTTON, SIZE_SCALE_IMAGE_BUTTON), 1, 0, 0f).SetDelay(0.05f);

            for (int i = 0; i < _glowSprites.Length; i++)
            {
                // The start delays are spread over one second. With 4 glows, the delays are 0,
                // 0.25, 0.5 and 0.75 s, and each glow grows and fades over 1 s. The last fade ends
                // at 1.75 s and calls this method again, so the loop runs until its tweens are
                // killed. With no glow images, nothing restarts it.
                _glowSprites[i].transform.DOScale(Vector3.one * SIZE_GLOW_ANIMATION, 1).SetDelay(i * (1f / _glowSprites.Length));
                if (i == _glowSprites.Length - 1)
                {
                    _glowSprites[i].DOFade(0, 1).SetDelay(i * (1f / _glowSprites.Length)).OnComplete(PlayPlayableAnimation);
                }
                else
                {
                    _glowSprites[i].DOFade(0, 1).SetDelay(i * (1f / _glowSprites.Length));
                }
            }
        }

        ///<summary>
        /// Stops the button glow animation.
        /// </summary>
        private void StopUnlockAnimation()
        {
            // Killing without completing fires the OnKill handlers from PlayUnlockAnimation, which
            // reset the scales.
            _buttonImage.transform.DOKill();
            _buttonText.transform.DOKill();

            IsActivated = false;

            for (int i = 0; i < _glowSprites.Length; i++)
            {
                _glowSprites[i].DOKill();
                _glowSprites[i].transform.DOKill();
                // Hidden glows are reset to scale one and full alpha, so the next
                // PlayPlayableAnimation starts from a known state.
                _glowSprites[i].gameObject.SetActive(false);
                _glowSprites[i].transform.localScale = Vector3.one;
                _glowSprites[i].DOFade(1, 0.0f);
            }

            _buttonText.transform.localScale = Vector3.one;
            _buttonImage.transform.localScale = Vector3.one;
        }

        ///<summary>
        /// Gets all items of a specific tag from a parent gameobject.
        /// </summary>
        public List<GameObject> GetItemsFromParent(string tag, GameObject parentOfLevels)
        {
            List<GameObject> listObjects = new List<GameObject>();
            for (int i = 0; i < parentOfLevels.transform.childCount; i++)
            {
                if (parentOfLevels.transform.GetChild(i).tag == tag)
                {
                    listObjects.Add(parentOfLevels.transform.GetChild(i).gameObject);
                }
            }
            return listObjects;
        }
    }
}
