/*
 * Keeps the device screen awake during gameplay and lets it sleep by the system setting on other
 * screens and popups, and caps the frame rate at 30 with vsync off. Awake subscribes to
 * MenuManager's screen and popup events, so MenuManager.Instance must already exist at that point.
 * In beta builds, only the in-game rule applies and the timeout is never set back to the system
 * setting. The AppStarted property raises a static event that TutorialManager listens to.
 */
using MazeGame.Util.Extensions;
using UnityEngine;

namespace MazeGame.Managers
{
    public class PerformanceManager : Manager<PerformanceManager>
    {
        #region EVENTS
        public delegate void AppActivated();

        private bool _appStarted;

        public static event AppActivated OnAppStarted;

        #region PUBLIC

        /// <summary>
        /// Setting this raises OnAppStarted on every assignment, even when the value is false or
        /// unchanged.
        /// </summary>
        public bool AppStarted
        {
            get { return _appStarted; }
            set
            {
                _appStarted = value;
                if (OnAppStarted != null)
                {
                    OnAppStarted();
                }
            }
        }

        #endregion

        #endregion

        private void Awake()
        {
            //Disable settings for framerate
            QualitySettings.vSyncCount = 0;
            // vSyncCount must be 0, because Unity ignores targetFrameRate while vsync is on.
            Application.targetFrameRate = 30;
            MenuManager.Instance.OnScreenChange += OnScreenChanges;
            MenuManager.Instance.OnOpenPopup += OnOpenPopup;
            MenuManager.Instance.OnClosePopup += OnClosePopup;
            // The screen stays awake from start-up until the first screen or popup event changes
            // it.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        #region getting notifications for standby during specific user screens 

        /// <summary>
        /// Any popup lets the screen sleep, including one opened over the game screen.
        /// </summary>
        private void OnOpenPopup(PopUpType popUpType)
        {
            if (AppSettings.IsRunningAsBeta == false)
            {
                Debug.Log("Set sleeptimeout to normal");
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
        }

        /// <summary>
        /// Re-applies the rule for the screen under the closed popup, so closing a popup over the
        /// game screen sets NeverSleep again.
        /// </summary>
        private void OnClosePopup()
        {
            OnScreenChanges(MenuManager.Instance.GetCurrentScreenInfo());
        }

        private void OnScreenChanges(ScreenInfo screen)
        {
            // A null screen leaves the current timeout unchanged.
            if (screen == null)
            {
                return;
            }
            
            switch (screen.Type)
            {
                case ScreenType.InGame:
                    Debug.Log("Set sleeptimeout to never");
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                    break;
                default:
                    if (AppSettings.IsRunningAsBeta == false)
                    {
                        Debug.Log("Set sleeptimeout to normal");
                        Screen.sleepTimeout = SleepTimeout.SystemSetting;
                    }
                    break;
            }
        }
        #endregion
    }
}
