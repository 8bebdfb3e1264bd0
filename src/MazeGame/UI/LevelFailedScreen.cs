/*
 * Runs the level-failed screen: on enable it pauses the level, kills every running DOTween tween,
 * shows the player's current skin and decides whether the skip button and the solution coin cost
 * are shown. A coroutine waits, drains the eye image and fades in a battery icon, and then Update
 * blinks the battery light at random intervals. The buttons either restart the level, go back to
 * level selection, open a skip or solution popup, or restart straight into hint mode when the hint
 * for this level and bonus number was already used.
 */
using System.Collections;
using DG.Tweening;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class LevelFailedScreen : ScreenBase
    {
        private const float WAIT_TIME_CHANGE_SPRITE_IN_SEC = 1f;
        private const float SWITCH_TIME_OF_SPRITES_IN_SEC = 0.5f;
        [SerializeField] private DebugFinishEndLevelPanel _pnlDebugFinishedLevel;
        [SerializeField]
        private Image _battery;
        [SerializeField]
        private GameObject _batteryLight;
        [SerializeField]
        private GameObject _btnPanelFirst;
        [SerializeField]
        private GameObject _btnPanelSecond;
        [SerializeField]
        private Image _baseImage;
        [SerializeField]
        private Image _socketImage;
        [SerializeField]
        private Image _eyeImage;
        [SerializeField] 
        private ContentSizeFitter _sizeFitterButtons;
        [Header("Animation settings")]
        [SerializeField]
        private float _waitScaleTimeEye;
        [SerializeField]
        private float _scaleTimeEye;
        [SerializeField]
        private float _batteryBlinkTimeMin;
        [SerializeField]
        private float _batteryBlinkTimeMax;

        [SerializeField]
        private TextMeshProUGUI _textCostSolution;
        [SerializeField]
        private TextMeshProUGUI _textCostSkip;

        [SerializeField]
        private Button _skipButton;

        [SerializeField]
        private GameObject _coinObjectSolution;

        /// <summary>
        /// Seconds left until the battery light toggles next; it only counts down while
        /// _isAnimatingBattery is true.
        /// </summary>
        private float _currentBatteryBlinkTimer;
        private bool _isAnimatingBattery;
        /// <summary>
        /// Kept so that enabling the screen again, or StopAnimating, can stop a wait that is still
        /// pending before a new one starts.
        /// </summary>
        private Coroutine _pupilWaitForScale;

        private void OnEnable()
        {
            // KillAll stops every tween in the game, not just this screen's, so no tween from the
            // level keeps running behind the screen.
            DOTween.KillAll();
            Manager<LevelManager>.Instance.PauseLevel();
            ShowCurrentPlayer();
            // A zero duration fill and fade set the start state at once: eye fully shown, battery
            // hidden.
            _eyeImage.DOFillAmount(1, 0);
            _batteryLight.SetActive(false);
            _battery.DOFade(0, 0);
            _isAnimatingBattery = false;
            _btnPanelSecond.SetActive(true);
            if (_pupilWaitForScale != null)
            {
                StopCoroutine(_pupilWaitForScale);
            }
            _pupilWaitForScale = StartCoroutine(WaitForPupilScale(_waitScaleTimeEye));
            SetTextCosts();
            DisableOrEnableCostSolution();
            // The skip option is offered only when the failed level is the highest unlocked level.
            // The button row's fit mode changes with it, to preferred size with one button fewer
            // and to minimum size with the skip button shown.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr != UserDataManager.MaximumUnlockedLevel)
            {
                _skipButton.gameObject.SetActive(false);
                _sizeFitterButtons.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            else
            {
                _skipButton.gameObject.SetActive(true);
                _sizeFitterButtons.horizontalFit = ContentSizeFitter.FitMode.MinSize;
            }

            if (Manager<MenuManager>.Instance.CanShowPromoPopUp())
            {
                Manager<MenuManager>.Instance.ShowPromoPopup(PromoMomentType.FailLevel);
            }
        }

        /// <summary>
        /// Hides the coin cost next to the solution button once the hint for this level and bonus
        /// number has been used, since ShowSolution then starts hint mode without the paid popup.
        /// </summary>
        private void DisableOrEnableCostSolution()
        {
            if (Manager<HintManager>.Instance.IsHintAlreadyUsed(
                    Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr,
                    Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr))
            {
                _coinObjectSolution.SetActive(false);
            }
            else
            {
                _coinObjectSolution.SetActive(true);
            }
        }

        /// <summary>
        /// Ticks the blink timer once per frame; when it reaches zero or below, ToggleBatteryLight
        /// flips the light and draws a new interval.
        /// </summary>
        private void Update()
        {
            if (_isAnimatingBattery)
            {
                _currentBatteryBlinkTimer -= Time.deltaTime;
                if (_currentBatteryBlinkTimer <= 0)
                {
                    ToggleBatteryLight();
                }
            }

        }

        private void SetTextCosts()
        {
            if (_textCostSolution != null)
            {
                // Both costs come from the EconomyManager constants rather than from data, so
                // changing a price means changing those constants.
                _textCostSolution.text = EconomyManager.COST_SOLUTION_ROCOIN.ToString();
            }
            if (_textCostSkip != null)
            {
                _textCostSkip.text = EconomyManager.COST_SKIP_ROCOIN.ToString();
            }
        }

        private void ShowCurrentPlayer()
        {
            // Loads the high-resolution base, socket and eye sprites of the current skin and sizes
            // each image to its sprite.
            SkinData currentSkin = Manager<SkinManager>.Instance.GetCurrentSkin();
            _baseImage.sprite =
                Manager<SkinManager>.Instance.GetSprite(currentSkin.Skin.BaseSprite, SkinManager.SpriteResolution.HIRES);
            _baseImage.SetNativeSize();
            _socketImage.sprite = Manager<SkinManager>.Instance.GetSprite(currentSkin.Skin.SocketSprite, SkinManager.SpriteResolution.HIRES);
            _socketImage.SetNativeSize();
            _eyeImage.sprite =
                Manager<SkinManager>.Instance.GetSprite(currentSkin.Skin.EyeSprite, SkinManager.SpriteResolution.HIRES);
            _eyeImage.SetNativeSize();
            // Skin colours are stored without a leading '#', so it is added before parsing. The
            // parse result is ignored, and the battery is tinted with the eye colour.
            ColorUtility.TryParseHtmlString("#" + currentSkin.Skin.BaseColor, out Color baseColor);
            ColorUtility.TryParseHtmlString("#" + currentSkin.Skin.SocketColor, out Color socketColor);
            ColorUtility.TryParseHtmlString("#" + currentSkin.Skin.EyeColor, out Color pupilColor);
            _baseImage.color = baseColor;
            _socketImage.color = socketColor;
            _eyeImage.color = pupilColor;
            _battery.color = pupilColor;
        }

        private void ToggleBatteryLight()
        {
            if (_batteryLight.activeSelf)
            {
                _batteryLight.SetActive(false);
            }
            else
            {
                _batteryLight.SetActive(true);
            }

            // A new interval is drawn on each toggle, e.g. with min 0.2 and max 0.8 the next
            // toggle comes between 0.2 and 0.8 seconds later.
            _currentBatteryBlinkTimer = Random.Range(_batteryBlinkTimeMin, _batteryBlinkTimeMax);
        }

        private IEnumerator WaitForPupilScale(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            // Chain: after the wait the eye drains to empty, then the battery fades in and the
            // light turns on when the fade ends. Blinking starts right when the drain finishes, so
            // it can toggle the light while the fade is still running.
            _eyeImage.DOFillAmount(0, _scaleTimeEye).OnComplete(
                () =>
                {
                    _battery.DOFade(1, _scaleTimeEye / 2).OnComplete(
                        () =>
                        {
                            _batteryLight.SetActive(true);
                        }
                    );
                    _currentBatteryBlinkTimer = Random.Range(_batteryBlinkTimeMin, _batteryBlinkTimeMax);
                    _isAnimatingBattery = true;
                }
            );
        }

        public void BtnRestartLevel()
        {
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.RestartLevel);
            RestartLevel();
        }

        public void BtnSkipLevel()
        {
            SkipLevel();
        }

        public void BtnShowSolution()
        {
            ShowSolution();
        }

        public void BtnLevelSelection()
        {
            GoToLevelSelection();
        }

        public void BtnExitPanelFirst()
        {
            ExitPanelFirst();
        }

        private void ExitPanelFirst()
        {
            _btnPanelFirst.SetActive(false);
            _btnPanelSecond.SetActive(true);
        }

        private void OpenShowSolutionPopup()
        {
            // The popup is shown first and then configured with the level number, bonus number and
            // region, found through the menu manager's current popup.
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.CoinOrReward, true);
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().SetCorrectValues(Manager<LevelManager>
                .Instance.CurrentActiveLevel.CurrentLevelNr, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr, Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Region);
            
        }

        private void SkipLevel()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.SkipLevel, true);
            // Opens the skip popup but configures it through the CoinOrRewardPopup component,
            // using the overload with no level values.
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().SetCorrectValues();
        }

        /// <summary>
        /// With the hint already used for this level and bonus number, the level is ended as quit
        /// and restarted in hint mode at no cost; otherwise the paid solution popup opens.
        /// </summary>
        public void ShowSolution()
        {
            if (Manager<HintManager>.Instance.IsHintAlreadyUsed(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr,
                    Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr))
            {
                // Normal play restarts with a flag that is true when the level is below the
                // highest unlocked one. Every other play mode instead looks up a completed bonus
                // level by its key.
                if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
                {
                    Manager<LevelManager>.Instance.EndLevel(ResultLevelEnded.Quit);
                    Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Hint,
                        Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr <
                        UserDataManager.MaximumUnlockedLevel, Manager<LevelManager>.Instance.CurrentActiveLevel.LevelName, false);
                }
                else
                {
                    // The key is built from the current level and bonus numbers before EndLevel
                    // runs.
                    string id = Manager<LevelManager>.Instance.GetLevelKey(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr,
                        Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr, true);
                    Manager<LevelManager>.Instance.EndLevel(ResultLevelEnded.Quit);
                    Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Hint,
                        Manager<LevelManager>.Instance.GetCompletedBonusLevel(id), Manager<LevelManager>.Instance.CurrentActiveLevel.LevelName, true);
                }

                return;
            }
            OpenShowSolutionPopup();
        }

        /// <summary>
        /// Returns the eye, battery and blink state to how OnEnable sets them up and stops any
        /// pending eye wait. Unlike OnEnable, it shows the first button panel instead of the
        /// second.
        /// </summary>
        private void StopAnimating()
        {
            _eyeImage.DOFillAmount(1, 0);
            _batteryLight.SetActive(false);
            _battery.DOFade(0, 0);
            _isAnimatingBattery = false;
            _btnPanelFirst.SetActive(true);
            _btnPanelSecond.SetActive(false);
            if (_pupilWaitForScale != null)
            {
                StopCoroutine(_pupilWaitForScale);
            }
        }

        private void RestartLevel()
        {
            _pnlDebugFinishedLevel.gameObject.SetActive(false);
            // The level was paused in OnEnable, so it is resumed before restarting. Test levels
            // use their own restart path and return early.
            Manager<LevelManager>.Instance.ResumeLevel();
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.TestLevel)
            {
                Manager<LevelManager>.Instance.RestartTestLevel();
                return;
            }
            
            Manager<LevelManager>.Instance.RestartLevel((ResultLevelEnded.Failed),Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode);
        }

        public void GoToLevelSelection()
        {
            _pnlDebugFinishedLevel.gameObject.SetActive(false);
            // Leaving from this screen ends the level with the energy-depleted result before the
            // level selection screen is shown.
            Manager<LevelManager>.Instance.EndLevel(ResultLevelEnded.EnergyDepleted);
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
        }
    }
}
