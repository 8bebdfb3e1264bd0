/*
 * Offers a level skip or a hint, paid with RoCoins or by watching a rewarded video. Enabling it
 * pauses a level in play, fills the cost labels and enables the video button only when ads allow
 * it. Disabling it unpauses. The video path stores the chosen reward in currentReward, subscribes
 * to the advertising events and acts when the video completes. The coin path checks the balance,
 * charges it and acts at once, or opens the shop. The hint paths read the level fields set by
 * SetCorrectValues. If that is never called, _bonusNr stays 0 rather than -1.
 */
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class CoinOrRewardPopup : MonoBehaviour
    {
        /// <summary>
        /// Carries the chosen reward from the button press to the completion callback, which
        /// switches on it.
        /// </summary>
        private enum VideoRewardType { Skip, Hint };
        private VideoRewardType currentReward;
        [SerializeField] private TextMeshProUGUI coinCostHintText;
        [SerializeField] private TextMeshProUGUI coinCostSkipText;
        [SerializeField] private Button _rewardedVideoButton;

        /// <summary>
        /// Level identity used by the hint paths. A _bonusNr of -1 marks a main level rather than a
        /// bonus level.
        /// </summary>
        private int _levelNr;
        private int _bonusNr;
        private int _regionNr;

        /// <summary>
        /// Pauses only when a level exists and the user is playing, so opening from a menu leaves
        /// level state alone. Cost labels are skipped when not assigned.
        /// </summary>
        private void OnEnable()
        {
            if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                LevelManager.Instance.CurrentActiveLevel.PauseTheGame(true);
            }

            if (coinCostHintText != null)
            {
                coinCostHintText.text = EconomyManager.COST_SOLUTION_ROCOIN.ToString();
            }

            if (coinCostSkipText != null)
            {
                coinCostSkipText.text = EconomyManager.COST_SKIP_ROCOIN.ToString();
            }

            SetRewardedVideo();
        }

        /// <summary>
        /// Uses the same playing check as OnEnable, so closing after the level has ended unpauses
        /// nothing.
        /// </summary>
        private void OnDisable()
        {
            if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                LevelManager.Instance.CurrentActiveLevel.PauseTheGame(false);
            }
        }

        /// <summary>
        /// The button stays disabled whenever the advertising manager says no rewarded video may be
        /// shown.
        /// </summary>
        public void SetRewardedVideo()
        {
            _rewardedVideoButton.interactable = AdvertisingManager.Instance.AllowedToShowRewardedVideo();
        }

        /// <summary>
        /// The defaults describe main level 0. For example, SetCorrectValues(5, 2) stores level 5,
        /// bonus 2 and region 0.
        /// </summary>
        public void SetCorrectValues(int levelNr = 0, int bonusNr = -1, int regionNr = 0)
        {
            _levelNr = levelNr;
            _bonusNr = bonusNr;
            _regionNr = regionNr;
        }

        /// <summary>
        /// Steps back in the screen flow first, then resumes only if a level is being played.
        /// </summary>
        public void BtnCancel()
        {
            MenuManager.Instance.GoBackInScreenFlow();
            if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                LevelManager.Instance.ResumeLevel();
            }
        }

        /// <summary>
        /// The reward type has to be set before ShowRewardedVideo, because the completion callback
        /// reads it later.
        /// </summary>
        public void BtnShowRewardedVideoSkip()
        {
            currentReward = VideoRewardType.Skip;
            ShowRewardedVideo();
        }

        public void BtnBuySkip()
        {
            BuySkip();
        }

        public void BtnShowRewardedVideoHint()
        {
            currentReward = VideoRewardType.Hint;
            ShowRewardedVideo();
        }

        /// <summary>
        /// Charges COST_SKIP_ROCOIN only after HasEnoughRoCoins passes. During play, the level is
        /// unpaused and movement re-enabled before popups close and SkipCurrentLevel runs with
        /// LevelFailed as the start reason.
        /// </summary>
        private void BuySkip()
        {
            if (EconomyManager.Instance.HasEnoughRoCoins(EconomyManager.COST_SKIP_ROCOIN))
            {
                string levelName = null;
                if (LevelManager.Instance.CurrentActiveLevel != null)
                {
                    levelName = LevelManager.Instance.CurrentActiveLevel.LevelNameLevelSelection;
                }

                EconomyManager.Instance.DecreaseRoCoins(EconomyManager.COST_SKIP_ROCOIN, "Level", "Skip");

                if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying)
                {
                    LevelManager.Instance.CurrentActiveLevel.PauseTheGame(false);
                    LevelManager.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;

                    MenuManager.Instance.CloseAllPopupsInSequence();

                    LevelManager.Instance.SkipCurrentLevel(StartedLevelBy.LevelFailed);                 
                }
                else
                {
                    // Goes to level selection first, as the video path does, since the popup may be
                    // open over the failed screen.
                    MenuManager.Instance.ShowScreen(ScreenType.LevelSelection);
                    MenuManager.Instance.GetCurrentScreenInfo().Screen.GetComponent<LevelSelectionScreen>().UpdateAfterSkipLevel();
                    MenuManager.Instance.CloseAllPopupsInSequence();
                }
            }
            else
            {
                // When the balance is short, the no-internet popup comes first; if
                // ShowPopupWhenNoInternet returns true, the shop is not opened.
                if (MenuManager.Instance.ShowPopupWhenNoInternet())
                {
                    return;
                }

                // The shop is opened first, and the popup that is then current is set to the SKIP
                // purchase type, so these two calls must stay in this order.
                MenuManager.Instance.ShowPopUp(PopUpType.Shop, true);
                MenuManager.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.SKIP);
            }
        }

        /// <summary>
        /// Each handler is removed before being added, so repeated taps leave one subscription per
        /// event and one reward per video. If the video cannot start, the error path runs at once
        /// and unsubscribes again.
        /// </summary>
        private void ShowRewardedVideo()
        {
            AdvertisingManager.Instance.OnRewardedVideoCompleted -= CompleteRewardVideo;
            AdvertisingManager.Instance.OnRewardedVideoError -= ErrorRewardVideo;
            AdvertisingManager.Instance.OnRewardedVideoHidden -= CancelRewardVideo;

            AdvertisingManager.Instance.OnRewardedVideoCompleted += CompleteRewardVideo;
            AdvertisingManager.Instance.OnRewardedVideoError += ErrorRewardVideo;
            AdvertisingManager.Instance.OnRewardedVideoHidden += CancelRewardVideo;

            if (!AdvertisingManager.Instance.TryShowRewardedVideo())
            {
                ErrorRewardVideo();
            }
        }

        /// <summary>
        /// Unsubscribes first so a late event cannot grant a reward after a failure. The message is
        /// NOINTERNET when the network is unreachable and REWARDEDVIDEOFAILED otherwise. The level
        /// resumes only during play while the app has focus.
        /// </summary>
        private void ErrorRewardVideo()
        {
            AdvertisingManager.Instance.OnRewardedVideoCompleted -= CompleteRewardVideo;
            AdvertisingManager.Instance.OnRewardedVideoError -= ErrorRewardVideo;
            AdvertisingManager.Instance.OnRewardedVideoHidden -= CancelRewardVideo;

            MenuManager.Instance.ShowPopUp(PopUpType.Error, true);            

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                MenuManager.Instance.GetCurrentPopUp().GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.NOINTERNET);
            }
            else
            {
                MenuManager.Instance.GetPopUp(PopUpType.Error).GetComponent<MessagePopUp>().SetMessage(MessagePopUp.Message.REWARDEDVIDEOFAILED);
            }

            if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying && Application.isFocused)
            {
                LevelManager.Instance.ResumeLevel();
            }
        }

        /// <summary>
        /// Handlers are removed on completion too, so a later video elsewhere does not skip or
        /// show a hint again.
        /// </summary>
        private void CompleteRewardVideo()
        {
            Debug.Log("Completed Rewarded Video.");
            AdvertisingManager.Instance.OnRewardedVideoCompleted -= CompleteRewardVideo;
            AdvertisingManager.Instance.OnRewardedVideoError -= ErrorRewardVideo;
            AdvertisingManager.Instance.OnRewardedVideoHidden -= CancelRewardVideo;

            // A skip inside a level also needs the in-game screen to be current, or it goes
            // through level selection. A hint records use for the active level during play, and
            // for the stored numbers otherwise.
            switch (currentReward)
            {
                case VideoRewardType.Skip:
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.AdRewardedShown, "Skip", "1");
                    if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying && MenuManager.Instance.GetCurrentScreenInfo().Type == ScreenType.InGame)
                    {
                        LevelManager.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;

                        MenuManager.Instance.CloseAllPopupsInSequence();
                        LevelManager.Instance.SkipCurrentLevel(StartedLevelBy.LevelFailed);
                    }
                    else
                    {
                        MenuManager.Instance.ShowScreen(ScreenType.LevelSelection);
                        MenuManager.Instance.GetCurrentScreenInfo().Screen.GetComponent<LevelSelectionScreen>().UpdateAfterSkipLevel();
                        MenuManager.Instance.CloseAllPopupsInSequence();
                    }
                    break;
                case VideoRewardType.Hint:
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.AdRewardedShown, "Hint", "1");
                    if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying)
                    {
                        HintManager.Instance.SetHintAlreadyUsed(LevelManager.Instance.CurrentActiveLevel.CurrentLevelNr, LevelManager.Instance.CurrentActiveLevel.CurrentBonusNr);
                    }
                    else
                    {
                        // Outside play, a main level is recorded with bonus 0: stored level 12
                        // with bonus -1 gives SetHintAlreadyUsed(12, 0).
                        if (_bonusNr != -1)
                        {
                            HintManager.Instance.SetHintAlreadyUsed(_levelNr, _bonusNr);
                        }
                        else
                        {
                            HintManager.Instance.SetHintAlreadyUsed(_levelNr, 0);
                        }                        
                    }

                    ShowHint();
                    break;
            }        

            // Runs after either reward, whether or not a level is in play.
            LevelManager.Instance.ResumeLevel();
        }

        private void CancelRewardVideo()
        {
            
        }

        /// <summary>
        /// Starts the stored level again in Hint play mode, first ending any level in play with the
        /// Quit result.
        /// </summary>
        private void ShowHint()
        {
            // These come from SetCorrectValues, not from the active level.
            LevelManager.Instance.StartedLevelNr = _levelNr;
            LevelManager.Instance.StartedBonusLevelNr = _bonusNr;

            MenuManager.Instance.CloseAllPopupsInSequence();

            if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                LevelManager.Instance.EndLevel(Util.Extensions.ResultLevelEnded.Quit);
            }

            // For a main level, the second StartLevel argument is true only below
            // MaximumUnlockedLevel. With 6 unlocked, level 4 gives true and level 6 gives false.
            // Both branches look up definitions with a first argument of 1.
            if (_bonusNr == -1)
            {
                LevelManager.Instance.StartLevel(Core.ActiveLevel.LevelPlayMode.Hint, _levelNr < UserDataManager.MaximumUnlockedLevel, WorldLevelDefinitionManager.Instance.GetLevelDefinitionData(1, _levelNr).Name);
            }
            else
            {
                // For a bonus level, the key built from the level and bonus numbers is used to ask
                // whether that bonus was completed.
                string bonusKey = LevelManager.Instance.GetLevelKey(_levelNr, _bonusNr);

                LevelManager.Instance.StartLevel(Core.ActiveLevel.LevelPlayMode.Hint, LevelManager.Instance.GetCompletedBonusLevel(bonusKey), WorldLevelDefinitionManager.Instance.GetBonusDefinitionData(1, _levelNr, _bonusNr).Name, true);
            }
        }

        public void BtnBuyVideoHint()
        {
            BuyVideoHint();
        }

        /// <summary>
        /// Works like BuySkip but charges COST_SOLUTION_ROCOIN and always ends in ShowHint. A short
        /// balance goes straight to the shop with the HINT purchase type, without the no-internet
        /// check.
        /// </summary>
        private void BuyVideoHint()
        {
            if (EconomyManager.Instance.HasEnoughRoCoins(EconomyManager.COST_SOLUTION_ROCOIN))
            {
                string levelName = null;
                if (LevelManager.Instance.CurrentActiveLevel != null)
                {
                    levelName = LevelManager.Instance.CurrentActiveLevel.LevelNameLevelSelection;
                }
                
                EconomyManager.Instance.DecreaseRoCoins(EconomyManager.COST_SOLUTION_ROCOIN, "Level", "Hint");

                if (LevelManager.Instance.CurrentActiveLevel != null && LevelManager.Instance.CurrentActiveLevel.IsUserPlaying)
                {
                    HintManager.Instance.SetHintAlreadyUsed(_levelNr, _bonusNr);
                }
                else
                {
                    if (_bonusNr != -1)
                    {
                        HintManager.Instance.SetHintAlreadyUsed(_levelNr, _bonusNr);
                    }
                    else
                    {
                        HintManager.Instance.SetHintAlreadyUsed(_levelNr, 0);
                    }
                }

                ShowHint();
            }
            else
            {
                MenuManager.Instance.ShowPopUp(PopUpType.Shop, true);
                MenuManager.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.HINT);
            }
        }
    }
}
