/*
 * Handles banner, interstitial and rewarded-video ads on top of AdmobManager, which does the ad
 * work; this class decides when ads may appear, keeps the banner layout state and re-raises AdMob
 * callbacks as its own events. Awake hooks the full-screen and screen-change callbacks and then
 * calls initAds, which sets the app id, prepares the banner and loads the interstitial and
 * rewarded ads. The banner is shown only when there is internet, the app has started, a banner is
 * present (beta builds only reserve the area) and WaitAddingBannerUntilSupportedMoment is false;
 * until then a coroutine polls every two seconds. The banner height comes back through a callback
 * and sets the size of a black overlay and the menu layout. Interstitials need a delay after
 * startup and a gap since the last full-screen ad, and rewarded videos need a minimum interval
 * since the last completed one.
 */
using General.Util;
using MazeGame.Util;
using MazeGame.Util.Configuration;
using MazeGame.Util.Device;
using MazeGame.Util.Extensions;
using MazeGame.Util.Logging;
using System;
using System.Collections;
using UnityEngine;

namespace MazeGame.Managers {

    public class AdvertisingManager : Manager<AdvertisingManager> {

        /// <summary>
        /// True while the black banner overlay is active; set only through ShowBannerPanel.
        /// </summary>
        public bool IsBannerAreaEnabled { get; private set; }
        /// <summary>
        /// Set when a banner is opened (handleBannerOpened) and cleared when the app resumes from
        /// pause.
        /// </summary>
        public bool IsBannerClicked { get; private set; }

        public bool IsRewardedVideoAvailable { get; private set; }

        /// <summary>
        /// Black panel that reserves the banner's screen space; its height is set from the banner
        /// height in SetGuiForBannerHeightAfterAppStart.
        /// </summary>
        [SerializeField] private GameObject blackOverlayBanner;

        [SerializeField] private AdmobManager admobManager;

        private bool adsNotLoadedBecauseNoInternetAvailable = false;
        /// <summary>
        /// Time.realtimeSinceStartup at the last interstitial or ShowRewardedVideo call; it starts
        /// at 0, so the first interstitial is measured from app start.
        /// </summary>
        private float InterstitialOrRewardedShownSecondsSinceAppStart;

        /// <summary>
        /// Banner height in pixels as reported by AdMob; -1 means no height has been reported yet.
        /// </summary>
        public float BannerHeight { get; private set; }
        /// <summary>
        /// While true, banner layout updates from the height callback are put off; it is true from
        /// Awake and afterwards true exactly while the in-game screen is shown.
        /// </summary>
        private bool WaitAddingBannerUntilSupportedMoment;

        public delegate void OnBannerShow();
        public event OnBannerShow OnBannerOpened;

        public delegate void OnRewardedVideoComplete();
        public event OnRewardedVideoComplete OnRewardedVideoCompleted;

        public delegate void OnRewardedVideoErr();
        public event OnRewardedVideoErr OnRewardedVideoError;

        public delegate void OnRewardedVideoHidd();
        public event OnRewardedVideoHidd OnRewardedVideoHidden;

        public delegate void VideoOrInterstitialOpened();

        /// <summary>
        /// Static, so listeners can subscribe without a reference to the instance; raised for
        /// opened full-screen ads of both kinds.
        /// </summary>
        public static event VideoOrInterstitialOpened OnVideoOrInterstitialOpened;

        public delegate void VideoOrInterstitialClosed();

        /// <summary>
        /// Also raised when a requested interstitial or rewarded video cannot be shown, so callers
        /// waiting for a close event can go on.
        /// </summary>
        public static event VideoOrInterstitialClosed OnVideoOrInterstitialClosed;

        private void Awake() {
            // Set before initAds so that a height callback during init does not resize the GUI
            // before a supported screen is shown.
            WaitAddingBannerUntilSupportedMoment = true;
            SetDelegateHandlers();
            // -1 is the marker for "height unknown"; InitBanners checks for it to hook the height
            // callback.
            BannerHeight = -1;
            initAds();
        }

        private void OnApplicationPause(bool pause) {
            if (!pause) {
                Debug.Log("App is unpaused (advertisingmngr)");
                IsBannerClicked = false;
            }
        }

        //When using ADS the pausing/resuming gerenates focus lost/focus gained without the game being paused
        //https://forum.unity.com/threads/cant-detect-admob-ad-close-on-android.364507/
        //NOTE: Takes only AdMob into account, but in the future maybe other sources give this problems as well
        private void SetDelegateHandlers() {
            // Full-screen AdMob ads report open and close through these static events, because
            // focus changes do not tell them apart from a real pause.
            AdmobManager.OnVideoOrInterstitialClosed += OnFullScreenAdClosed;
            AdmobManager.OnVideoOrInterstitialOpened += OnFullScreenAdOpened;
            Manager<MenuManager>.Instance.OnScreenChange += OnScreenChange;
        }

        private void OnScreenChange(ScreenInfo screen) {
            // Uses the flag from the previous screen before it is overwritten below, so in beta
            // builds, coming from the game to level selection turns the banner area on.
            if (screen.Type == ScreenType.LevelSelection && AppSettings.IsRunningAsBeta) {
                EnableBannerIfWaitingForRightMoment();
            }
            // Leaving the game screen clears the wait flag, so later height callbacks resize the
            // GUI at once.
            WaitAddingBannerUntilSupportedMoment = screen.Type == ScreenType.InGame;
        }

        private void OnFullScreenAdOpened(bool rewardedVideo) {
            Debug.Log("ADS: Full screen add opened");
            // Only interstitials are logged to analytics; rewarded videos pass straight to the
            // listeners.
            if (!rewardedVideo) {
                AnalyticsHandler.LogDefaultActivityEvent(
                    AnalyticsHandler.LogType.Interstitial,
                    "Opened",
                    "1"
                );
            }
            if (OnVideoOrInterstitialOpened != null) {
                OnVideoOrInterstitialOpened();
            }
        }

        private void OnFullScreenAdClosed(bool rewardedVideo) {
            Debug.Log("ADS: Full screen add closed");
            if (!rewardedVideo) {
                AnalyticsHandler.LogDefaultActivityEvent(
                    AnalyticsHandler.LogType.Interstitial,
                    "Closed",
                    "1"
                );
            }
            if (OnVideoOrInterstitialClosed != null) {
                OnVideoOrInterstitialClosed();
            }
        }

        public void initAds() {
            Debug.Log("ADS: InitAds");

            // The app id has to be set before any ad unit below is set up.
            admobManager.SetAdmobAppId(ThemeSettings.AdmobAppId);

            InitBanners();
            if (BannerHeight == -1) {
                AdmobManager.OnBannerHeightSet += SetBannerHeight;
            }

            // After a no-ads purchase the interstitial is switched off before it is loaded;
            // rewarded videos are still set up.
            if (UserDataManager.NoAdsBought) {
                AdmobManager.DisableInterstitialsPermanently();
            }
            //Load interstitial
            admobManager.InitInterstitial(ThemeSettings.InterstitialAdId);

            //Load rewarded videos
            admobManager.InitRewardedVideo(ThemeSettings.RewardedAdId);
            // Removing before adding keeps a single subscription if initAds runs more than once.
            AdmobManager.OnRewardedAdCompleted -= handleRewardCompleted;
            AdmobManager.OnRewardedAdCompleted += handleRewardCompleted;

            AdmobManager.OnRewardedAdError -= handleRewardedError;
            AdmobManager.OnRewardedAdError += handleRewardedError;

            AdmobManager.OnRewardedAdHidden -= handleRewardHidden;
            AdmobManager.OnRewardedAdHidden += handleRewardHidden;
        }

        private void InitBanners() {

            // Hook the height callback only while the height is still unknown; -= then += avoids a
            // double subscription on repeated calls.
            if (BannerHeight < 0) {
                AdmobManager.OnBannerHeightSet -= SetBannerHeight;
                AdmobManager.OnBannerHeightSet += SetBannerHeight;
            }

            // Hide the overlay first; it is turned on again only once ShowBanner or the retry
            // coroutine finds the app ready.
            ShowBannerPanel(false);

            // Beta builds load no real banner; they only compute the height so the reserved area
            // can be laid out.
            if (AppSettings.IsRunningAsBeta) {
                admobManager.SetBannerHeightAccordingCalculation();
                return;
            }

            if (UserDataManager.NoAdsBought) {
                AdmobManager.DisableBannerPermanently();
                return;
            }

            //Load banner
            admobManager.InitBanner(ThemeSettings.BannerAdId, true);

            Debug.Log("ADS: Ready to start showing banners");
            // ShowBanner may not be able to show yet; in that case it starts the retry coroutine.
            ShowBanner();
        }

        public void SetBannerHeight(int bannerHeight) {
            Debug.Log("SET BANNER HEIGHT CALLBACK: BANNER HEIGHT: " + bannerHeight);
            BannerHeight = bannerHeight;

            // Outside the wait period, the GUI follows the new height at once; otherwise
            // EnableBannerIfWaitingForRightMoment or the retry loop applies it later.
            if (!WaitAddingBannerUntilSupportedMoment) {
                SetGuiForBannerHeight(BannerHeight);
            }
        }

        ///Check 1) Rewarded ad has loaded in memory and 2) has enough time expired since last rewarded ad has seen (setting from server)
        public bool AllowedToShowRewardedVideo() {
            if (!AdmobManager.IsRewardedAdReady()) {
                return false;
            }

            // The stored value is a DateTime.ToBinary number written as a string by
            // handleRewardCompleted; when it is empty, no interval applies.
            if (UserDataManager.LastTimeRewardedVideo != String.Empty) {
                // Convert binary string to datetime
                DateTime dtLast = DateTime.FromBinary(Convert.ToInt64(UserDataManager.LastTimeRewardedVideo));

                // Substract to get an interval, based on full date and time
                TimeSpan ts = DateTime.Now.Subtract(dtLast);

                Debug.Log("Time diff: " + ts.TotalSeconds);
                // Abs also counts a stored time in the future by its size; for example, with a
                // minimum of 300 seconds and the last completion 120 seconds ago, 120 < 300
                // returns false.
                if (Math.Abs(ts.TotalSeconds) >= RemoteSettings.Settings.min_sec_between_rewarded_video) // seconds
                {
                    return true;
                }
            } else {
                return true;
            }
            return false;
        }

        public void ShowBannerPanel(bool enable) {
            Debug.Log("Show Banner Panel: " + enable);
            IsBannerAreaEnabled = enable;
            // The overlay is optional; only the flag changes when it is not assigned.
            if (blackOverlayBanner != null) {
                blackOverlayBanner.SetActive(enable);
            }
        }

        IEnumerator ReCheckAppReadyForBanners() {
            // Same readiness test as in ShowBanner, so the loop ends exactly when ShowBanner would
            // pass it.
            while (!DeviceInfo.HasInternetConnection ||
                  !Manager<PerformanceManager>.Instance.AppStarted ||
                  ((!AdmobManager.BannerPresent && !AppSettings.IsRunningAsBeta) || WaitAddingBannerUntilSupportedMoment)) {
                yield return new WaitForSeconds(2f);

                // Once everything but banner presence is ready, align the overlay and menus early
                // instead of waiting for the loop to end.
                if (DeviceInfo.HasInternetConnection &&
                   Manager<PerformanceManager>.Instance.AppStarted &&
                   BannerHeight > -1 &&
                   !WaitAddingBannerUntilSupportedMoment) {
                    // also the Callback will do it, but is just a bit late after the reCheck
                    // helps the banner to align much faster >>"< AdMob hickup
                    SetGuiForBannerHeight(BannerHeight);
                    ShowBannerPanel(true);
                }
            }
            // Loop finished: either set up the banner again or show it, and ShowBanner now passes
            // its readiness check.
            Debug.Log("ADS: RE-INIT BANNERS");
            if (!AdmobManager.BannerPresent && !AppSettings.IsRunningAsBeta) {
                InitBanners();
            } else {
                ShowBanner();
            }
        }

        public void EnableBannerIfWaitingForRightMoment() {
            // Does nothing once the wait is over or when no-ads has been bought, so repeated
            // screen changes do not redo the layout.
            if (!WaitAddingBannerUntilSupportedMoment || UserDataManager.NoAdsBought) {
                return;
            }
            ShowBannerPanel(true);
            // Uses the stored height, which may still be -1 if AdMob has not reported one yet.
            SetGuiForBannerHeight(BannerHeight);
            WaitAddingBannerUntilSupportedMoment = false;
        }

        public void SetGuiForBannerHeight(float bannerHeight) {
            // Runs as a coroutine so a call before app start is applied once the app has started.
            StartCoroutine(SetGuiForBannerHeightAfterAppStart(bannerHeight));
        }

        IEnumerator SetGuiForBannerHeightAfterAppStart(float bannerHeight) {
            // Waits frame by frame, because the converted height and the menu layout depend on the
            // started app.
            while (!Manager<PerformanceManager>.Instance.AppStarted) {
                yield return null;
            }

            // Converts the device pixel height into the UI reference height, so the overlay and
            // screens use the canvas scale.
            float gameViewBannerHeight = Utility.ConvertToReferenceHeight(bannerHeight);

            RectTransform rt = blackOverlayBanner.GetComponent<RectTransform>();
            // Only the height changes; the width is kept.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, gameViewBannerHeight);
            Manager<MenuManager>.Instance.UpdateLayoutScreensBasedOnBannerHeight(gameViewBannerHeight);
        }

        public void ShowBanner() {
            // No-ads buyers never get a banner, and no retry coroutine is started.
            if (UserDataManager.NoAdsBought) {
                return;
            }
            Debug.Log("ADS: ShowBanner()");

            // Any missing condition starts a coroutine that polls every two seconds and calls back
            // in here when ready; each failed call starts its own coroutine.
            if (!DeviceInfo.HasInternetConnection ||
               !Manager<PerformanceManager>.Instance.AppStarted ||
               ((!AdmobManager.BannerPresent && !AppSettings.IsRunningAsBeta) || WaitAddingBannerUntilSupportedMoment)) {
                //sometimes the banners does not load very early after install or not yet, retry every few seconds until the app is ready
                StartCoroutine(ReCheckAppReadyForBanners());
                return;
            }
            // Lay out the GUI before the overlay is turned on, so screens make room for the
            // banner.
            SetGuiForBannerHeight(BannerHeight);
            ShowBannerPanel(true);

            adsNotLoadedBecauseNoInternetAvailable = false;
            // -= then += keeps a single subscription even though ShowBanner is called repeatedly.
            AdmobManager.OnBannerAdOpened -= handleBannerOpened;
            AdmobManager.OnBannerAdOpened += handleBannerOpened;

            // Beta builds only reserve the area; the AdMob banner itself is shown only in other
            // builds.
            if (!AppSettings.IsRunningAsBeta) {
                AdmobManager.ShowBanner();
            }
        }

        public void HideBanner() {
            ShowBannerPanel(false);

            // A height of 0 shrinks the overlay and gives the menus their full area back.
            SetGuiForBannerHeight(0);

            AdmobManager.HideBanner();
        }

        private void handleBannerOpened() {
            Debug.Log("ADS: Clicker on a banner!");
            IsBannerClicked = true;

            if (OnBannerOpened != null) {
                OnBannerOpened();
            }
        }

        public void ShowRewardedVideo() {
            // An ad is already on screen, so the request is ignored and no event is raised.
            if (AdmobManager.IsFullSceenAddVisible) {
                return;
            }
            if (AdmobManager.IsRewardedAdReady()) {
                admobManager.ShowRewardedVideo();
                // Recording the time here also delays the next interstitial by
                // SecondsDelayBetweenInterstials.
                InterstitialOrRewardedShownSecondsSinceAppStart = Time.realtimeSinceStartup;
            } else if (OnVideoOrInterstitialClosed != null) {
                // No ad loaded: callers get the closed event so their flow does not stall.
                OnVideoOrInterstitialClosed();
            }
        }

        public bool TryShowRewardedVideo() {
            // Returns true while a full-screen ad is already showing, treating the request as
            // handled; unlike ShowRewardedVideo it does not record the show time.
            if (AdmobManager.IsFullSceenAddVisible) {
                return true;
            }
            if (AdmobManager.IsRewardedAdReady()) {
                admobManager.ShowRewardedVideo();
                return true;
            } else if (OnVideoOrInterstitialClosed != null) {
                OnVideoOrInterstitialClosed();
            }
            return false;
        }
        public bool isRewardeVideoAvailable() {
            return AdmobManager.IsRewardedAdReady();
        }

        public void handleRewardCompleted() {
            // Stores the completion time for AllowedToShowRewardedVideo's interval check.
            UserDataManager.LastTimeRewardedVideo = DateTime.Now.ToBinary().ToString();
            if (OnRewardedVideoCompleted != null) {
                OnRewardedVideoCompleted();
            }
        }

        /// <summary>
        /// The error code is not passed on; listeners only learn that an error happened.
        /// </summary>
        public void handleRewardedError(string errorCode) {
            if (OnRewardedVideoError != null) {
                OnRewardedVideoError();
            }
        }

        public void handleRewardHidden() {
            if (OnRewardedVideoHidden != null) {
                OnRewardedVideoHidden();
            }
        }

        public void ShowInterstitial() {
            
            Dbug.Log("SHOW INTERSTATIAL DELAY BEFORE FIRST INTERST: " + AppSettings.SecondsDelayBeforeFirstInterstitialAfterStartup);
            Dbug.Log("SHOW INTERSTATIAL DELAY BETWEEN INTERST: " + AppSettings.SecondsDelayBetweenInterstials);
            Dbug.Log("SHOW INTERSTITIAL NO ADS BOUGHT: " + UserDataManager.NoAdsBought);
            Dbug.Log("SHOW INTERSIUTIAL AD PRESENT: " + AdmobManager.IsInterstitialAdReady());

            // No-ads buyers skip the interstitial, but the closed event still fires so the calling
            // flow goes on.
            if (UserDataManager.NoAdsBought) {
                if (OnVideoOrInterstitialClosed != null) {
                    OnVideoOrInterstitialClosed();
                }
                return;
            }

            // All three must hold; for example, with a first delay of 60, a gap of 120, the last
            // ad at 100 and now 200: 200 > 60, but 200 - 100 = 100 is not > 120, so nothing is
            // shown.
            if (AdmobManager.IsInterstitialAdReady() &&
               Time.realtimeSinceStartup > AppSettings.SecondsDelayBeforeFirstInterstitialAfterStartup &&
              (Time.realtimeSinceStartup - InterstitialOrRewardedShownSecondsSinceAppStart) > AppSettings.SecondsDelayBetweenInterstials) {

                // Recorded before showing, so the gap counts from the moment of the request.
                InterstitialOrRewardedShownSecondsSinceAppStart = Time.realtimeSinceStartup;
                admobManager.ShowInterstitial();
                Dbug.Log("SHOW INTERSTITIAL...YEAH!");
            } else if (OnVideoOrInterstitialClosed != null) {
                OnVideoOrInterstitialClosed();
            }
        }
    }
}
