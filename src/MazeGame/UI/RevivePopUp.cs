using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MazeGame.Util;
using UnityEngine;
using UnityEngine.UI;
using User = MazeGame.Managers.UserDataManager;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    /// <summary>
    /// Gives the player REVIVE_DECISION_TIME seconds to choose. When the fill runs out, the level
    /// fails.
    /// </summary>
    public class RevivePopUp : MonoBehaviour
    {
        private const float REVIVE_DECISION_TIME = 5f;

        [SerializeField] private Image _countDownFill;
        [SerializeField] private Button _reviveVideoButton;

        private bool _isrevived = false;

        private void OnEnable()
        {
            _isrevived = false;
            CountDownRefillTime();
            // The video button is disabled while offline.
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
        }

        public void BtnReviveVideo()
        {
            Managers.Manager<Managers.AudioManager>.Instance.PlayEffect(Managers.Manager<Managers.AudioManager>.Instance.sfxUiButtonClick);
        }

        public void BtnRestartLevel()
        {
            Managers.Manager<Managers.AudioManager>.Instance.PlayEffect(Managers.Manager<Managers.AudioManager>.Instance.sfxUiButtonClick);
            RestartLevel();
        }

        private void RestartLevel()
        {
            // Kills all tweens, including the countdown, so its OnComplete cannot fail the level
            // after the restart.
            DOTween.KillAll();
            if (Managers.Manager<Managers.LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == Core.ActiveLevel.LevelPlayMode.TestLevel)
            {
                Managers.Manager<Managers.LevelManager>.Instance.RestartTestLevel();
            } else {
                Managers.Manager<Managers.LevelManager>.Instance.RestartLevel(Extensions.ResultLevelEnded.Failed, Core.ActiveLevel.LevelPlayMode.Normal);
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
            // Linear fill from 1 to 0 over 5 s, so the bar shows the remaining time directly.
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

        /// <summary>
        /// Restarts the countdown one second later unless a revive has happened in the meantime.
        /// </summary>
        private IEnumerator WaitCheckRevive()
        {
            yield return new WaitForSeconds(1);
            if (!_isrevived)
            {
                CountDownRefillTime();
            }
        }
    }
}
