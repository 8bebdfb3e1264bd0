/*
 * Runs the pause popup shown during a level, whose buttons restart, cancel, return to level
 * selection, show the solution or skip the level. Enabling the popup pauses the current level and
 * disabling it unpauses it. OnEnable also decides whether skipping is offered and fills in the
 * coin costs. Each public Btn method passes through the shared _canInteract gate before calling
 * its private action. Those actions work through the LevelManager, MenuManager, EconomyManager and
 * HintManager singletons.
 */
using DG.Tweening;
using MazeGame.Core;
using MazeGame.Managers;
using MazeGame.Util;
using MazeGame.Util.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class IngamePopUp : MonoBehaviour
    {

        [SerializeField]
        private RectTransform PanelToMove = null;

        [SerializeField]
        private RectTransform _pnlBoundariesRectTransform = null;

        [SerializeField]
        private Button _skipButton = null;

        [SerializeField]
        private Button _ShowRewardedVideoRefillButton = null;

        [SerializeField]
        private Button _ShowRewardedVideoSkipButton = null;

        [SerializeField]
        private TextMeshProUGUI _textCoinCostSkip = null;

        [SerializeField]
        private TextMeshProUGUI _textCoinCostSolution = null;

        /// <summary>
        /// Set back to true only in OnEnable, and each Btn method clears it before acting, so only
        /// one button press is handled per showing of the popup.
        /// </summary>
        private bool _canInteract = true; // used to prevent user spamming popup buttons

        /// <summary>
        /// Set through SetStartedBySkipLevel and passed to LevelManager.SkipCurrentLevel by both
        /// SkipLevel and SkipLevelReward.
        /// </summary>
        private StartedLevelBy _startedLevelBy;

        #region MonoBehaviour Methods

        #region OnDisable

        /// <summary>
        /// Unpauses the level that OnEnable paused; with no active level, nothing happens.
        /// </summary>
        private void OnDisable()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(false);
            }
        }

        #endregion OnDisable

        #region OnEnable

        /// <summary>
        /// Re-arms the button gate and pauses the running level, so gameplay stays frozen while the
        /// popup is visible.
        /// </summary>
        private void OnEnable()
        {
            _canInteract = true;
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(true);
            }

            // Skip is offered only on the furthest unlocked level in normal play, and only while a
            // level is active.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null && Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr == UserDataManager.MaximumUnlockedLevel && Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
            {
                EnableSkipButtons();
            }
            else
            {
                DisableSkipButtons();
            }

            SetCostItems();
        }

        /// <summary>
        /// Shows the skip and solution prices from the EconomyManager constants. The solution price
        /// holder is hidden when the hint for this level and bonus number is already used, because
        /// ShowVideoHint then replays the solution without a charge.
        /// </summary>
        private void SetCostItems()
        {
            if (_textCoinCostSkip != null)
            {
                _textCoinCostSkip.text = EconomyManager.COST_SKIP_ROCOIN.ToString();
            }

            if (_textCoinCostSolution != null)
            {
                _textCoinCostSolution.text = EconomyManager.COST_SOLUTION_ROCOIN.ToString();

                if (Manager<LevelManager>.Instance.CurrentActiveLevel != null && Manager<HintManager>.Instance.IsHintAlreadyUsed(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr))
                {
                    _textCoinCostSolution.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    _textCoinCostSolution.transform.parent.gameObject.SetActive(true);
                }
            }
        }
        #endregion OnEnable
        #endregion MonoBehaviour Methods

        #region Public Methods


        /// <summary>
        /// Each Btn method follows the same pattern: it acts only while _canInteract is true and
        /// clears the flag before calling its private action.
        /// </summary>
        public void BtnRestartLevel()
        {
            if (_canInteract)
            {
                _canInteract = false;
                RestartLevel();
            }
        }

        public void BtnCancelAction()
        {
            if (_canInteract)
            {
                _canInteract = false;
                CancelAction();
            }
        }

        public void BtnLevelSelectionAction()
        {
            if (_canInteract)
            {
                _canInteract = false;
                GoToLevelSelection();
            }
        }

        public void BtnWatchVideoHint()
        {
            if (_canInteract)
            {
                _canInteract = false;
                Manager<MenuManager>.Instance.RemovePopupFromPopupOpenedSequence(PopUpType.Panic); // bypass popups
                ShowVideoHint();
            }
        }

        public void BtnPopupSkipLevel()
        {
            if (_canInteract)
            {
                _canInteract = false;
                Manager<MenuManager>.Instance.RemovePopupFromPopupOpenedSequence(PopUpType.Panic); // bypass popups
                OpenPopUpSkip();
            }
        }

        public void BtnSkipLevel()
        {
            if (_canInteract)
            {
                _canInteract = false;
                SkipLevel();
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Pays for a skip when the player has enough RoCoins, and otherwise opens the shop popup
        /// instead.
        /// </summary>
        private void SkipLevel()
        {
            if (Manager<EconomyManager>.Instance.HasEnoughRoCoins(EconomyManager.COST_SKIP_ROCOIN))
            {
                ActiveLevel tempLevel = null;
                string levelNameLevelSelection = null;

                if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
                {
                    tempLevel = Manager<LevelManager>.Instance.CurrentActiveLevel;
                    levelNameLevelSelection = tempLevel.LevelNameLevelSelection;
                }

                // The coins are deducted before either branch runs, so the charge happens whether
                // the skip comes from inside a level or from level selection.
                Manager<EconomyManager>.Instance.DecreaseRoCoins(EconomyManager.COST_SKIP_ROCOIN, "Level", "Skip");
                if (Manager<LevelManager>.Instance.CurrentActiveLevel != null && Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
                {
                    // Player movement is allowed again before the level is skipped.
                    Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
                    Manager<LevelManager>.Instance.SkipCurrentLevel(_startedLevelBy);
                }
                else if (Manager<MenuManager>.Instance.GetCurrentScreenInfo().Type.Equals(ScreenType.LevelSelection))
                {
                    // When no level is being played but level selection is the current screen,
                    // that screen is refreshed and the popup is closed by going back in the screen
                    // flow.
                    Manager<MenuManager>.Instance.GetCurrentScreenInfo().Screen.GetComponent<LevelSelectionScreen>().UpdateAfterSkipLevel();
                    Manager<MenuManager>.Instance.GoBackInScreenFlow();
                }
            }
            else
            {
                OpenShopPopUp(true);
            }
        }

        /// <summary>
        /// When the hint was already used for this level, the level is quit and restarted in Hint
        /// mode at no cost. Otherwise the coin-or-reward popup is opened so the player can buy the
        /// solution.
        /// </summary>
        private void ShowVideoHint()
        {
            // Keeps a reference to the level from before EndLevel, so its number, bonus number and
            // name can still be read when the hint run is started.
            ActiveLevel activeLevel = Manager<LevelManager>.Instance.CurrentActiveLevel;
            if (Manager<HintManager>.Instance.IsHintAlreadyUsed(activeLevel.CurrentLevelNr, activeLevel.CurrentBonusNr))
            {
                int currentRegion = Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Region;

                Manager<LevelManager>.Instance.CurrentActiveLevel.PauseTheGame(false);

                if (activeLevel.CurrentPlayMode == ActiveLevel.LevelPlayMode.Normal)
                {
                    Manager<LevelManager>.Instance.EndLevel(ResultLevelEnded.Quit);
                    // In normal play, the flag passed is true only when this level is below the
                    // highest unlocked level. For example, level 4 with 7 unlocked gives true,
                    // while level 7 with 7 unlocked gives false.
                    Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Hint, (activeLevel.CurrentLevelNr < UserDataManager.MaximumUnlockedLevel), activeLevel.LevelName);
                }
                else
                {
                    // In the other play modes, the level key is built from the level and bonus
                    // numbers, and the matching completed bonus level is passed to StartLevel.
                    string key = Manager<LevelManager>.Instance.GetLevelKey(activeLevel.CurrentLevelNr, activeLevel.CurrentBonusNr, true);
                    Manager<LevelManager>.Instance.EndLevel(ResultLevelEnded.Quit);
                    Manager<LevelManager>.Instance.StartLevel(ActiveLevel.LevelPlayMode.Hint, Manager<LevelManager>.Instance.GetCompletedBonusLevel(key), activeLevel.LevelName, true);
                }

                string levelName = Manager<LevelManager>.Instance.CurrentActiveLevel.LevelName;
            }
            else
            {
                OpenShowSolutionPopup();
            }
        }

        /// <summary>
        /// Opens the coin-or-reward popup and gives it the current level number, bonus number and
        /// region. This requires an active level.
        /// </summary>
        private void OpenShowSolutionPopup()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.CoinOrReward);
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().SetCorrectValues(Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentLevelNr, Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentBonusNr, Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Region);
        }

        /// <summary>
        /// Handler for a completed rewarded video. It skips the level or refreshes level selection
        /// in the same way as SkipLevel, but without charging coins.
        /// </summary>
        private void SkipLevelReward()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null && Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                Manager<LevelManager>.Instance.SkipCurrentLevel(_startedLevelBy);
            }
            else if (Manager<MenuManager>.Instance.GetCurrentScreenInfo().Type.Equals(ScreenType.LevelSelection))
            {
                Manager<MenuManager>.Instance.GetCurrentScreenInfo().Screen.GetComponent<LevelSelectionScreen>().UpdateAfterSkipLevel();
            }

            // Both advertising handlers are removed so that a later rewarded video does not
            // trigger this skip again.
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= SkipLevelReward;
            Manager<AdvertisingManager>.Instance.OnRewardedVideoError -= CancelSkipReward;


            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }

        /// <summary>
        /// Handler for a rewarded video error. It removes both advertising handlers and shows the
        /// failure popup marked with the Skip reward type.
        /// </summary>
        private void CancelSkipReward()
        {
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= SkipLevelReward;
            Manager<AdvertisingManager>.Instance.OnRewardedVideoError -= CancelSkipReward;

            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.RewardedVideoFailed);
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<RewardedVideoFailedPopup>().CurrentRewardType = RewardedVideoFailedPopup.RewardType.Skip;
        }

        public void SetStartedBySkipLevel(StartedLevelBy startedBy)
        {
            _startedLevelBy = startedBy;
        }

        /// <summary>
        /// Opens the shop popup and starts it with PurchaseType.NONE.
        /// </summary>
        public void OpenShopPopUp(bool showRoCoin)
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.Shop);
            if (showRoCoin)
            {
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
            }
            else
            {
                Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
            }
        }

        /// <summary>
        /// Opens the skip-level popup, which reuses the CoinOrRewardPopup component and is given
        /// fixed values instead of the current level's numbers.
        /// </summary>
        private void OpenPopUpSkip()
        {
            Manager<MenuManager>.Instance.ShowPopUp(PopUpType.SkipLevel);
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<CoinOrRewardPopup>().SetCorrectValues(0, -1, 0);
        }

        /// <summary>
        /// Hides the skip button, if one is assigned; EnableSkipButtons below shows it again.
        /// </summary>
        public void DisableSkipButtons()
        {
            if (_skipButton != null)
            {
                _skipButton.gameObject.SetActive(false);
            }
        }

        public void EnableSkipButtons()
        {
            if (_skipButton != null)
            {
                _skipButton.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Leaves the level: the screen flow steps back, the level is resumed and ended as a quit,
        /// and then the matching selection screen opens.
        /// </summary>
        public void GoToLevelSelection()
        {
            // Passing false kills all running tweens without completing them, so leftover
            // animations do not act on objects after the level ends.
            DOTween.KillAll(false);
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
            Manager<LevelManager>.Instance.ResumeLevel();
            Manager<LevelManager>.Instance.EndLevel(ResultLevelEnded.Quit);

            // Levels played in TestLevel mode return to the test level list instead of the normal
            // level selection.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode.Equals(ActiveLevel.LevelPlayMode.TestLevel))
            {
                Manager<MenuManager>.Instance.ShowScreen(ScreenType.TestLevelSelection);
            }
            else
            {
                Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
            }
        }

        /// <summary>
        /// Closes every open popup and resumes play, then restarts either the test level or the
        /// normal level with the Restart result.
        /// </summary>
        private void RestartLevel()
        {
            DOTween.KillAll(false);
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
            Manager<LevelManager>.Instance.ResumeLevel();

            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode.Equals(ActiveLevel.LevelPlayMode.TestLevel))
            {
                Manager<LevelManager>.Instance.RestartTestLevel();
            }
            else
            {
                Manager<LevelManager>.Instance.RestartLevel(ResultLevelEnded.Restart);
            }
        }

        /// <summary>
        /// Closes the popup and lets play continue. The level is resumed before going back in the
        /// screen flow, and player movement is allowed again only if the user is still playing
        /// afterwards.
        /// </summary>
        private void CancelAction()
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null && Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                Manager<LevelManager>.Instance.ResumeLevel();
            }

            Manager<MenuManager>.Instance.GoBackInScreenFlow();

            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null && Manager<LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
            }
        }


        #endregion Private Methods
    }
}
