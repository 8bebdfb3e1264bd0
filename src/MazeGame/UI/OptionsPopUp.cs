/*
 * Runs the in-game options panel: when enabled it pauses the level, locks player movement and
 * slides its panel down from one screen height above its resting spot, and each button then routes
 * to the LevelManager, MenuManager or AudioManager singletons. The _canInteract flag is reset on
 * every enable, and the restart, skip, exit, close and help buttons each clear it, so only the
 * first of those presses acts. Every exit path resumes the level, either directly or when the
 * close tween finishes, which undoes the pause taken in OnEnable. Awake must record the resting Y
 * before OnEnable first moves the panel away.
 */
using System;
using DG.Tweening;
using MazeGame.Util;
using static MazeGame.Core.ActiveLevel;
using MazeGame.Managers;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Extensions = MazeGame.Util.Extensions;

namespace MazeGame.UI
{
    public class OptionsPopUp : MonoBehaviour
    {
        /// <summary>
        /// Set back to true only in OnEnable; BtnToggleSound reads it but never clears it, so sound
        /// can be toggled any number of times.
        /// </summary>
        private bool _canInteract = true;

        [SerializeField] private Image _imgBackgroundCover;
        [SerializeField] private RectTransform PanelToMove;
        [SerializeField] private RectTransform _pnlBoundariesRectTransform;
        [SerializeField] private Image _muteIcon;
        [SerializeField] private Sprite _soundMuted;
        [SerializeField] private Sprite _soundUnMuted;

        /// <summary>
        /// Recomputed on each enable so it follows the current screen size.
        /// </summary>
        private float _posYToHide;
        private float _posYToGo;

        public void Awake()
        {
            // Read once, while the panel still sits where the layout placed it; later enables
            // reuse it, because Close leaves the panel at the hidden position.
            _posYToGo = PanelToMove.transform.position.y;
        }

        public void OnEnable()
        {
            SetCorrectIconSoundButton();

            // The pause is taken here, and every exit path resumes the level.
            Manager<LevelManager>.Instance.PauseLevel();
            _canInteract = true;

            // Example: resting Y 400 on a 1920-pixel-high screen gives 2320, which is fully off
            // the top.
            _posYToHide = _posYToGo + Screen.height;

            // Stays locked until Close clears it; the restart, exit, skip and help paths do not
            // clear it here.
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = true;

            //setup start position
            PanelToMove.position = new Vector3(PanelToMove.transform.position.x, _posYToHide, PanelToMove.transform.position.z);

            // The slide-in takes 0.2 seconds; PopupBase uses the same duration.
            PanelToMove.DOMoveY(_posYToGo, 0.2f);
        }

        public void BtnRestartLevel()
        {
            // The click sound plays before the guard, so a press that is ignored still makes the
            // sound.
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            if (_canInteract)
            {
                _canInteract = false;

                RestartLevel();
            }
        }

        public void BtnOpenPopupSkipLevel()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            if (_canInteract)
            {
                _canInteract = false;

                OpenPopupSkipLevel();
            }
        }

        public void BtnExit()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            if (_canInteract)
            {
                _canInteract = false;

                GoToLevelSelection();
            }
        }

        public void BtnClose()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            if (_canInteract)
            {
                _canInteract = false;

                Close();
            }

        }

        /// <summary>
        /// Unlike the other buttons, this plays no click and leaves _canInteract set.
        /// </summary>
        public void BtnToggleSound()
        {
            if (_canInteract)
            {
                ToggleSound();
            }
        }

        public void BtnShowHelpPopUp()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);

            if (_canInteract)
            {
                _canInteract = false;
                ShowHelpPopUp();
            }
        }

        /// <summary>
        /// This button and BtnCompleteLevel skip the _canInteract guard.
        /// </summary>
        public void BtnFailCurrentLevel()
        {
            FailLevel();
        }

        public void BtnCompleteLevel()
        {
            CompleteLevel();
        }

        private void CompleteLevel()
        {
            // Popups are closed and the level resumed before it is completed, so the completion
            // runs on an unpaused level.
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
            Manager<LevelManager>.Instance.ResumeLevel();
            Manager<LevelManager>.Instance.CompleteLevel();
        }

        private void FailLevel()
        {
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
            Manager<LevelManager>.Instance.ResumeLevel();
            Manager<LevelManager>.Instance.PlayerNoMoreEnergy();
        }

        /// <summary>
        /// Function used to show help popup
        /// </summary>
        private void ShowHelpPopUp()
        {
            // Resumes the level before showing the Panic popup, so the level is no longer paused
            // while that popup is up.
            Manager<LevelManager>.Instance.ResumeLevel();
            Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.Panic, true);
        }

        private void ToggleSound()
        {
            Manager<AudioManager>.Instance.ToggleSound();
            // Refreshes the icon after the toggle so it shows the new state.
            SetCorrectIconSoundButton();
        }

        private void SetCorrectIconSoundButton()
        {
            // Convert.ToBoolean turns the stored mute setting into a flag; true shows the muted
            // sprite.
            if (Convert.ToBoolean(UserDataManager.SoundMuted))
            {
                _muteIcon.sprite = _soundMuted;
            }
            else
            {
                _muteIcon.sprite = _soundUnMuted;
            }
        }

        /// <summary>
        /// Function used to open the skip level popup
        /// </summary>
        private void OpenPopupSkipLevel()
        {
            Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.SkipLevel, true);
            // Relies on GetCurrentPopUp returning the skip popup that was just shown, so that the
            // popup records Options as its source.
            Manager<MenuManager>.Instance.GetCurrentPopUp().GetComponent<IngamePopUp>().SetStartedBySkipLevel(Extensions.StartedLevelBy.Options);
        }

        /// <summary>
        /// Function to skip the current level
        /// </summary>
        private void Skip()
        {
            // Unsubscribes itself so that a later completed rewarded video does not trigger
            // another skip.
            Manager<LevelManager>.Instance.SkipCurrentLevel(Extensions.StartedLevelBy.Options);
            Manager<AdvertisingManager>.Instance.OnRewardedVideoCompleted -= Skip;
        }

        /// <summary>
        /// Function used to open the shop popup
        /// </summary>
        private void OpenShopPopUp(bool showRoCoin)
        {
            // The popup must be shown first, because GetCurrentPopUp is then used to configure it.
            Manager<MenuManager>.Instance.ShowPopUp(Extensions.PopUpType.Shop, true);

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
        /// Function used for restarting the current level
        /// </summary>
        private void RestartLevel()
        {
            // Stops every running DOTween tween, including this panel's slide-in if it has not
            // finished, before the level is reset.
            DOTween.KillAll();

            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();

            Manager<LevelManager>.Instance.ResumeLevel();

            // Test levels take their own restart path; every other play mode restarts with the
            // Restart result.
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == LevelPlayMode.TestLevel)
            {
                Manager<LevelManager>.Instance.RestartTestLevel();
            }
            else
            {
                Manager<LevelManager>.Instance.RestartLevel(Extensions.ResultLevelEnded.Restart);
            }
        }

        /// <summary>
        /// Function used for going back to level selection screen
        /// </summary>
        private void GoToLevelSelection()
        {
            DOTween.KillAll();
            Manager<LevelManager>.Instance.ResumeLevel();

            // The play mode is read after EndLevel, so this depends on CurrentActiveLevel still
            // being readable after the level has ended.
            Manager<LevelManager>.Instance.EndLevel(Extensions.ResultLevelEnded.Quit);

            if (Manager<LevelManager>.Instance.CurrentActiveLevel.CurrentPlayMode == LevelPlayMode.TestLevel)
            {
                Manager<MenuManager>.Instance.ShowScreen(Extensions.ScreenType.TestLevelSelection);
            }
            else
            {
                Manager<MenuManager>.Instance.ShowScreen(Extensions.ScreenType.LevelSelection);
            }
        }

        /// <summary>
        /// Function used to close the popup
        /// </summary>
        public void Close()
        {
            // Navigation and the resume wait until the 0.2-second slide-out ends, so the panel
            // stays visible while it moves off-screen.
            PanelToMove.DOMoveY(_posYToHide, 0.2f).OnComplete(() =>
            {
                Manager<MenuManager>.Instance.GoBackInScreenFlow();
                Manager<LevelManager>.Instance.ResumeLevel();
            });

            // Movement is unlocked at once, before the tween finishes and before the level is
            // resumed.
            Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.Player.MoveIsNotAllowed = false;
        }
    }
}
