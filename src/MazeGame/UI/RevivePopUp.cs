/*
 * Gives the player five seconds to revive after losing, shown as an image fill draining from full
 * to empty. When the fill empties, CancelRevive closes the popups and fails the level; paying one
 * battery or finishing a rewarded video instead calls Revive, which kills the countdown tween so
 * that failure never fires. Opening the shop or a video pauses the countdown, and _isrevived lets
 * WaitCheckRevive tell whether the video led to a revive. RewardedVideoFailedPopup can call
 * BtnReviveVideo to retry the video.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MazeGame.Util;
using UnityEngine;
using UnityEngine.UI;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class RevivePopUp : MonoBehaviour
    {
        /// <summary>
        /// Seconds the fill takes to drain from 1 to 0.
        /// </summary>
        private const float REVIVE_DECISION_TIME = 5f;

        [SerializeField] private Image _countDownFill;
        [SerializeField] private Button _reviveVideoButton;

        /// <summary>
        /// Set by Revive and reset on enable; WaitCheckRevive reads it one second after a video has
        /// started.
        /// </summary>
        private bool _isrevived = false;

        private void OnEnable()
        {
            _isrevived = false;
            CountDownRefillTime();
            // The video button is only usable when there is a network connection at the moment the
            // popup opens.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _reviveVideoButton.interactable = false;
                return;
            }
            _reviveVideoButton.interactable = true;
        }

        public void BtnReviveBattery()
        {
            Managers.Manager<Managers.AudioManager>.Instance.PlayEffect(Managers.Manager<Managers.AudioManager>.Instance.sfxUiButtonClick);
            // One battery buys a revive.
            if (Managers.Manager<Managers.EconomyManager>.Instance.HasEnoughBatteries(1))
            {
                Managers.Manager<Managers.EconomyManager>.Instance.DecreaseBatteries(1);
                Revive(Extensions.ReviveBy.Battery);
            }
            else
            {
                // Without a battery the shop opens over the paused countdown; closing the shop
                // shows this popup again, whose OnEnable restarts the countdown.
                PauseCountDown();
                Managers.Manager<Managers.MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.Shop, true);
                Managers.Manager<Managers.MenuManager>.Instance.GetCurrentPopUp().GetComponent<ShopPopUp>().ShowPopUp(ShopPopUp.PurchaseType.NONE);
            }
        }

        public void BtnReviveVideo()
        {
            Managers.Manager<Managers.AudioManager>.Instance.PlayEffect(Managers.Manager<Managers.AudioManager>.Instance.sfxUiButtonClick);
            PauseCountDown();
            // Removing the handlers first keeps each one attached at most once.
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoCompleted -= CompleteRewardVideo;
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoError -= ErrorRewardVideo;
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoCompleted += CompleteRewardVideo;
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoError += ErrorRewardVideo;
            if (!Managers.Manager<Managers.AdvertisingManager>.Instance.TryShowRewardedVideo())
            {
                ErrorRewardVideo();
                return;
            }
            // A video closed without its reward restarts the countdown.
            StartCoroutine(WaitCheckRevive());
        }

        private void CompleteRewardVideo()
        {
            // Handlers are detached before reviving so a later video shown elsewhere doesn't
            // trigger a second revive.
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoCompleted -= CompleteRewardVideo;
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoError -= ErrorRewardVideo;
            Revive(Extensions.ReviveBy.RewardedVideo);
        }

        /// <summary>
        /// The countdown goes on behind the failed popup and fails the level unless the player
        /// gives up first.
        /// </summary>
        private void ErrorRewardVideo()
        {
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoCompleted -= CompleteRewardVideo;
            Managers.Manager<Managers.AdvertisingManager>.Instance.OnRewardedVideoError -= ErrorRewardVideo;
            Managers.Manager<Managers.MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.RewardedVideoFailed, true);
            Managers.Manager<Managers.MenuManager>.Instance.GetCurrentPopUp().GetComponent<RewardedVideoFailedPopup>().CurrentRewardType = RewardedVideoFailedPopup.RewardType.Revive;
            ResumeCountDown();
        }

        /// <summary>
        /// Closes the popup and lets the player go on from where it stands with a full battery.
        /// </summary>
        private void Revive(Extensions.ReviveBy reviveBy)
        {
            _isrevived = true;
            // Killing the fill tween drops its OnComplete, so the level is not failed after the
            // revive.
            _countDownFill.DOKill();
            if (reviveBy == Extensions.ReviveBy.RewardedVideo)
            {
                Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.AdRewardedShown, "Revive", "1");
            }
            Managers.Manager<Managers.MenuManager>.Instance.CloseAllPopupsInSequence();
            Core.ActiveLevel level = Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel;
            level.GameOver = false;
            level.HudBattery.RefillBattery();
            level.Properties.Player.EnableCollider();
            level.Properties.Player.MoveIsNotAllowed = false;
        }

        public void BtnRestartLevel()
        {
            Managers.Manager<Managers.AudioManager>.Instance.PlayEffect(Managers.Manager<Managers.AudioManager>.Instance.sfxUiButtonClick);
            RestartLevel();
        }

        private void RestartLevel()
        {
            // Stops the countdown along with every other running tween before the restart.
            DOTween.KillAll();
            // Test levels restart through their own path; normal levels restart counted as failed.
            if (Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == Core.ActiveLevel.LevelPlayMode.TestLevel)
            {
                Managers.Manager<Managers.LevelManager>.Instance.RestartTestLevel();
            } else {
                Managers.Manager<Managers.LevelManager>.Instance.RestartLevel(Extensions.ResultLevelEnded.Failed);
            }
            Managers.Manager<Managers.MenuManager>.Instance.CloseAllPopupsInSequence();
        }

        private void PauseCountDown()
        {
            _countDownFill.DOPause();
        }

        private void ResumeCountDown()
        {
            _countDownFill.DOPlay();
        }

        private void CountDownRefillTime()
        {
            _countDownFill.fillAmount = 1;
            // The linear ease drains at a steady rate: after 2.5 of the 5 seconds the fill is at
            // 0.5.
            _countDownFill.DOFillAmount(0, REVIVE_DECISION_TIME).SetEase(Ease.Linear).OnComplete(() =>
            {
                CancelRevive();
            });
        }

        private void CancelRevive()
        {
            Managers.Manager<Managers.MenuManager>.Instance.CloseAllPopupsInSequence();
            Managers.Manager<Managers.LevelManager>.Instance.FailLevel();
        }

        private IEnumerator WaitCheckRevive()
        {
            // Waits one second of scaled time, then restarts the countdown from full only if
            // Revive has not run.
            yield return new WaitForSeconds(1);
            if (!_isrevived)
            {
                CountDownRefillTime();
            }
        }
    }
}
