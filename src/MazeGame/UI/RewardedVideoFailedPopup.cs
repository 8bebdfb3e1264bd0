/*
 * Offers a second try after a rewarded video failed, or a way to give up on its reward. The caller
 * sets CurrentRewardType after showing the popup, and both buttons branch on it. Retrying a revive
 * hands back to RevivePopUp.BtnReviveVideo, while retrying a level skip shows a video here and, on
 * completion, skips the level or refreshes the map and unlocks one more level. Cancelling goes
 * back in the screen flow, resumes the level, or kills the player, depending on the kind.
 */
using MazeGame.Util;
using UnityEngine;
using UnityEngine.UI;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class RewardedVideoFailedPopup : MonoBehaviour
    {
        [SerializeField] private Button _reviveButton;

        /// <summary>
        /// Must be set each time the popup is shown; RevivePopUp sets it to Revive.
        /// </summary>
        public RewardType CurrentRewardType { get; set; }

        public void OnEnable()
        {
            // The retry button is only usable when there is a network connection at the moment the
            // popup opens.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _reviveButton.interactable = false;
                return;
            }
            _reviveButton.interactable = true;
        }

        public enum RewardType
        {
            /// <summary>
            /// Values count up from zero: Coins is 1, Revive 2, Refill 3 and Skip 4.
            /// </summary>
            Battery = 0,
            Coins,
            Revive,
            Refill,
            Skip
        }

        public void BtnWatchVideoAgain()
        {
            Managers.Manager<Managers.AudioManager>.Instance.PlayEffect(Managers.Manager<Managers.AudioManager>.Instance.sfxUiButtonClick);
            WatchRewardedVideo();
        }

        public void BtnCancelReward()
        {
            Managers.Manager<Managers.AudioManager>.Instance.PlayEffect(Managers.Manager<Managers.AudioManager>.Instance.sfxUiButtonClick);
            switch (CurrentRewardType)
            {
                case RewardType.Battery:
                    Managers.Manager<Managers.MenuManager>.Instance.GoBackInScreenFlow();
                    break;
                case RewardType.Coins:
                    Managers.Manager<Managers.MenuManager>.Instance.GoBackInScreenFlow();
                    break;
                case RewardType.Revive:
                    CancelRevive();
                    break;
                case RewardType.Refill:
                    CancelRefill();
                    break;
                case RewardType.Skip:
                    CancelSkip();
                    break;
            }
        }

        private void WatchRewardedVideo()
        {
            Debug.Log(CurrentRewardType);
            switch (CurrentRewardType)
            {
                case RewardType.Battery:
                    break;
                case RewardType.Coins:
                    break;
                case RewardType.Revive:
                    // Retries through the revive popup so its countdown pause, video handlers and
                    // revive logic are reused.
                    Managers.Manager<Managers.MenuManager>.Instance.GetPopUp(Extensions.PopUpType.Revive).GetComponent<RevivePopUp>().BtnReviveVideo();
                    break;
                case RewardType.Refill:
                    break;
                case RewardType.Skip:
                {
                    Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoCompleted +=
                        CompletedSkipLevel;
                    Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoError += ErrorSkipLevel;
                    var isReadyForShowingRewardedVideo =
                        Managers.Manager<Managers.AdvertisingManager>.Instance.TryShowRewardedVideo();
                    // If no video can be shown, the skip is handled as a failed video at once.
                    if (!isReadyForShowingRewardedVideo)
                    {
                        ErrorSkipLevel();
                    }
                    break;
                }
            }
        }

        private void ErrorSkipLevel()
        {
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoCompleted -= CompletedSkipLevel;
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoError -= ErrorSkipLevel;
            // Only goes back in the screen flow while the app has focus.
            if (Application.isFocused)
            {
                Managers.Manager<Managers.MenuManager>.Instance.GoBackInScreenFlow();
            }
        }

        private void CompletedSkipLevel()
        {
            // Both handlers are detached first so this runs once per video.
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoCompleted -= CompletedSkipLevel;
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoError -= ErrorSkipLevel;
            // During play the current level is skipped; otherwise a visible level selection screen
            // is refreshed.
            if (Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel != null && Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                Managers.Manager<Managers.LevelManager>.Instance.SkipCurrentLevel(Extensions.StartedLevelBy.RetryPanic);
            }
            else
            {
                if (Managers.Manager<Managers.MenuManager>.Instance.GetCurrentScreenInfo().Type ==
                    Extensions.ScreenType.LevelSelection)
                {
                    Managers.Manager<Managers.MenuManager>.Instance.GetCurrentScreenInfo().Screen
                        .GetComponent<LevelSelectionScreen>().UpdateAfterSkipLevel();
                }
            }
            // The unlock count rises by one after the skip, for example from 12 to 13, whether or
            // not a level was being played.
            Managers.UserDataManager.MaximumUnlockedLevel++;
            Managers.Manager<Managers.MenuManager>.Instance.CloseAllPopupsInSequence();
        }

        private void CancelSkip()
        {
            // Outside play there is nothing to resume, so cancelling does nothing.
            if (Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel != null && Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                Managers.Manager<Managers.LevelManager>.Instance.ResumeLevel();
                Managers.Manager<Managers.MenuManager>.Instance.GoBackInScreenFlow();
            }
        }

        private void CancelRefill()
        {
            Managers.Manager<Managers.LevelManager>.Instance.ResumeLevel();
            Managers.Manager<Managers.MenuManager>.Instance.GoBackInScreenFlow();
        }

        private void CancelRevive()
        {
            // Only kills the player while a level is being played.
            if (Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel != null && Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel.IsUserPlaying)
            {
                Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel.Properties.Player.KillPlayer();
            }
        }
    }
}
