/*
 * Wraps the Google Mobile Ads rewarded video, interstitial and bottom banner behind static state,
 * static events and one MonoBehaviour. The MonoBehaviour is needed to run the delay and refocus
 * coroutines. The expected order is SetAdmobAppId first, then the Init method for each format in
 * use. Each Init stores the ad unit id, builds a request, starts a load and hooks the SDK
 * callbacks. The callbacks retry failed loads after a delay, keep IsFullSceenAddVisible and the
 * banner visibility in step, and report results to the game. Every show request, whether it
 * displays an ad or not, ends in one OnVideoOrInterstitialClosed raised once the app has focus
 * again.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.UnityAds;
using UnityEngine;

public class AdmobManager : MonoBehaviour
{
    /// <summary>
    /// Holds the app id passed to MobileAds.Initialize; SetAdmobAppId replaces this default before
    /// initializing.
    /// </summary>
    private static string _admobAppID = "Unsupported_Platform";
    private static BannerView _bannerView;
    private static AdRequest _bannerRequest;
    private static RewardBasedVideoAd _rewardBasedVideo;
    private static AdRequest _rewardedRequest;
    private static InterstitialAd _interstitial;
    private static AdRequest _interstitialRequest;
    private static string _admobInterstitialAdUnitId;
    private static string _admobRewardedAdUnitId;
    private static string _admobBannerAdUnitId;
    private static bool _interstitialEnabled;
    private static bool _rewardedEnabled;
    /// <summary>
    /// Banner state flags, kept apart so each can block ShowBanner on its own: _bannerPaused is
    /// toggled by PauseBanner and UnPauseBanner, and _permanentBannerHide also forces the
    /// calculated banner height to 0.
    /// </summary>
    private static bool _bannerLoaded;
    private static bool _bannerPaused;
    private static bool _permanentBannerHide;
    private static bool _permanentInterstitialsHide;

    /// <summary>
    /// Receives the reserved banner height in pixels, so layout can leave room for it.
    /// </summary>
    public delegate void BannerHeightSet(int bannerHeight);

    public static event VideoOrInterstitialOpened OnVideoOrInterstitialOpened;
    public static event VideoOrInterstitialClosed OnVideoOrInterstitialClosed;
    public static event RewardedAdCompleted OnRewardedAdCompleted;
    public static event RewardedAdError OnRewardedAdError;
    public static event RewardedAdHidden OnRewardedAdHidden;
    public static event BannerHeightSet OnBannerHeightSet;
    public static event BannerAdOpened OnBannerAdOpened;
    public static event BannerAdClosed OnBannerAdClosed;

    /// <summary>
    /// Holds -1 until a height has been fixed; after that, only DisableBannerPermanently changes
    /// it, setting it to 0.
    /// </summary>
    public static int BannerHeight { get; set; }

    /// <summary>
    /// Set only when a loaded banner fits within BannerHeight; ShowBanner does nothing while it is
    /// false.
    /// </summary>
    public static bool BannerPresent { get; set; }

    /// <summary>
    /// Set to true when a rewarded video starts or an interstitial opens, and cleared when either
    /// one closes.
    /// </summary>
    public static bool IsFullSceenAddVisible { get; private set; }

    //events for Ad searies

    public delegate void VideoOrInterstitialOpened(bool rewardedVideo);

    public delegate void VideoOrInterstitialClosed(bool rewardedVideo);

    public delegate void RewardedAdCompleted();

    //event: There was an error displaying rewarded ad
    public delegate void RewardedAdError(string errorCode);

    //event for rewarded ad has been closed
    public delegate void RewardedAdHidden();

    //event banner ad opened
    public delegate void BannerAdOpened();

    //event banner ad closed
    public delegate void BannerAdClosed();


    /// <summary>
    /// Resets BannerHeight to the -1 "not computed" marker before initializing, so the next banner
    /// load or SetBannerHeightAccordingCalculation will measure it again.
    /// </summary>
    public void SetAdmobAppId(string key)
    {
        UnityAds.SetGDPRConsentMetaData(true);
        _admobAppID = key;
        BannerHeight = -1;
        InitializeSDK();
    }

    private void InitializeSDK()
    {
        MobileAds.Initialize(_admobAppID);
    }

    /// <summary>
    /// RewardBasedVideoAd.Instance is a singleton, so each handler is removed and then added.
    /// Calling this method again therefore leaves exactly one subscription per event instead of
    /// stacking duplicates.
    /// </summary>
    public void InitRewardedVideo(string adUnitId)
    {
        _admobRewardedAdUnitId = adUnitId;

        // Get singleton reward based video ad reference.
        _rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Create an empty ad request.
        _rewardedRequest = new AdRequest.Builder().Build();

        // Load the rewarded video ad with the request.
        _rewardBasedVideo.LoadAd(_rewardedRequest, adUnitId);

        _rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
        _rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;

        _rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
        _rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;

        _rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
        _rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;

        _rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
        _rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;

        _rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
        _rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;

        _rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        _rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

        _rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
        _rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        _rewardedEnabled = true;
    }

    /// <summary>
    /// Reloads through a coroutine so the retry happens after a delay rather than right away.
    /// </summary>
    private void LoadRewardedVideo(float timeDeferred = 10)
    {
        StartCoroutine(LoadNewRewardedDeferred(timeDeferred));
    }

    public static bool IsRewardedAdReady()
    {
        if (_rewardBasedVideo == null)
            return false;
        return _rewardBasedVideo.IsLoaded();
    }

    /// <summary>
    /// When no ad can be shown, it still schedules the closed event with rewardedVideo = true, so
    /// callers waiting for the close go on as if an ad had been dismissed.
    /// </summary>
    public void ShowRewardedVideo()
    {
        if (_rewardBasedVideo == null)
        {
            StartCoroutine(WaitForFocussedAfterVideoClosed(true));
            return;
        }

        if (_rewardBasedVideo.IsLoaded())
            _rewardBasedVideo.Show();
        else
            StartCoroutine(WaitForFocussedAfterVideoClosed(true));
    }


    /// <summary>
    /// WaitForSeconds uses scaled time, so with Time.timeScale at 0 the reload waits until time
    /// runs again; the _rewardedEnabled check skips the reload if init never ran.
    /// </summary>
    private IEnumerator LoadNewRewardedDeferred(float timeDeferred = 10)
    {
        yield return new WaitForSeconds(timeDeferred);
        if (_rewardedEnabled && _rewardBasedVideo != null)
            _rewardBasedVideo.LoadAd(_rewardedRequest, _admobRewardedAdUnitId);
    }


    /// <summary>
    /// The reward is delivered only if Amount is positive and a listener is subscribed at that
    /// moment; the banner is asked to show again whether or not a reward is given.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        var type = args.Type;
        var amount = args.Amount;
        Debug.Log("User rewarded with: " + amount + " " + type);
        if (amount > 0)
            if (OnRewardedAdCompleted != null)
                StartCoroutine(WaitForFocussedAfterGotRewarded());

        ShowBanner();
    }

    /// <summary>
    /// The loop stops as soon as the app regains focus or the full-screen flag is cleared,
    /// whichever comes first. The next five frames let the app settle before OnRewardedAdCompleted
    /// is raised.
    /// </summary>
    IEnumerator WaitForFocussedAfterGotRewarded()
    {
        while (!Application.isFocused &&
               IsFullSceenAddVisible)
            yield return 0;

        for (var i = 0; i < 5; i++)
            yield return 0;
        if (OnRewardedAdCompleted != null) OnRewardedAdCompleted();
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoLoaded event received");
    }

    /// <summary>
    /// Passes the SDK message to listeners, then retries the load after 10 seconds; a load that
    /// keeps failing retries every 10 seconds.
    /// </summary>
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        if (OnRewardedAdError != null) OnRewardedAdError(args.Message);
        LoadRewardedVideo(10);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoOpened event received");
        Debug.Log("ADS: Mediation platform rewarded ad: " + _rewardBasedVideo.MediationAdapterClassName());
        if (OnVideoOrInterstitialOpened != null) OnVideoOrInterstitialOpened(true);
    }

    /// <summary>
    /// The banner is hidden when playback starts, not on opening, and ShowBanner brings it back on
    /// close or reward.
    /// </summary>
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoStarted event received");
        IsFullSceenAddVisible = true;
        HideBanner();
    }

    /// <summary>
    /// OnRewardedAdHidden fires immediately, while OnVideoOrInterstitialClosed(true) waits for
    /// focus plus five frames; the next rewarded load is set 30 seconds out.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoClosed event received");
        IsFullSceenAddVisible = false;
        LoadRewardedVideo(30);
        ShowBanner();
        if (OnRewardedAdHidden != null) OnRewardedAdHidden();
        StartCoroutine(WaitForFocussedAfterVideoClosed(true));
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleRewardBasedVideoLeftApplication event received");
    }


    /// <summary>
    /// A new InterstitialAd and request are built on every call, and each deferred reload comes
    /// back through here; the -= before += keeps one subscription per event on the new object.
    /// </summary>
    public void InitInterstitial(string adUnitId)
    {
        _admobInterstitialAdUnitId = adUnitId;

        _interstitial = new InterstitialAd(adUnitId);
        _interstitialRequest = new AdRequest.Builder().Build();

        _interstitial.LoadAd(_interstitialRequest);

        _interstitial.OnAdLoaded -= InterstitialHandleOnAdLoaded;
        _interstitial.OnAdLoaded += InterstitialHandleOnAdLoaded;

        _interstitial.OnAdFailedToLoad -= InterstitialHandleOnAdFailedToLoad;
        _interstitial.OnAdFailedToLoad += InterstitialHandleOnAdFailedToLoad;

        _interstitial.OnAdOpening -= InterstitialHandleOnAdOpened;
        _interstitial.OnAdOpening += InterstitialHandleOnAdOpened;

        _interstitial.OnAdClosed -= InterstitialHandleOnAdClosed;
        _interstitial.OnAdClosed += InterstitialHandleOnAdClosed;

        _interstitial.OnAdLeavingApplication -= InterstitialHandleOnAdLeavingApplication;
        _interstitial.OnAdLeavingApplication += InterstitialHandleOnAdLeavingApplication;

        _interstitialEnabled = true;
    }

    private void LoadInterstitial()
    {
        StartCoroutine(LoadNewInterstitialDeferred());
    }

    /// <summary>
    /// Returns false when InitInterstitial has not run yet.
    /// </summary>
    public static bool IsInterstitialAdReady()
    {
        if (_interstitial == null)
            return false;
        Debug.Log("ADS: IS INTERSTITIAL LOADED? " + _interstitial.IsLoaded());
        return _interstitial.IsLoaded();
    }

    public static void DisableInterstitialsPermanently()
    {
        Debug.Log("ADS: DisableInterstitialsPermanently");
        _permanentInterstitialsHide = true;
    }

    /// <summary>
    /// When the ad is skipped (disabled permanently, not initialized, or running in the macOS
    /// editor) or is not yet loaded, the closed event still follows with rewardedVideo = false.
    /// </summary>
    public void ShowInterstitial()
    {
        Debug.Log("ADS: SHOW INTERSTITIAL");

        if (_permanentInterstitialsHide || _interstitial == null || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.Log("ADS: SKIP INTERSTITIAL");
            StartCoroutine(WaitForFocussedAfterVideoClosed(false));
            return;
        }

        if (_interstitial.IsLoaded()) _interstitial.Show();
        else StartCoroutine(WaitForFocussedAfterVideoClosed(false));
    }

    /// <summary>
    /// Waits 7 seconds of unscaled time, so a paused time scale does not hold back the reload.
    /// </summary>
    private IEnumerator LoadNewInterstitialDeferred()
    {
        yield return new WaitForSecondsRealtime(7);
        InitInterstitial(_admobInterstitialAdUnitId);
    }

    public void InterstitialHandleOnAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("Interstitial HandleAdLoaded event received");
    }

    /// <summary>
    /// Retries after the 7 second deferred re-init, and keeps doing so while loads fail.
    /// </summary>
    public void InterstitialHandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Interstitial HandleFailedToReceiveAd event received with message: " + args.Message);
        // Handle the ad failed to load event.

        LoadInterstitial();
    }

    /// <summary>
    /// Unlike the rewarded path, the full-screen flag is set and the banner hidden as soon as the
    /// interstitial opens.
    /// </summary>
    public void InterstitialHandleOnAdOpened(object sender, EventArgs args)
    {
        Debug.Log("Interstitial HandleAdOpened event received");
        Debug.Log("ADS: Mediation platform interstitial ad: " + _interstitial.MediationAdapterClassName());
        IsFullSceenAddVisible = true;
        HideBanner();
        if (OnVideoOrInterstitialOpened != null) OnVideoOrInterstitialOpened(false);
    }

    /// <summary>
    /// The order is clear the full-screen flag, queue a fresh interstitial, restore the banner,
    /// then report the close after the app has focus again.
    /// </summary>
    public void InterstitialHandleOnAdClosed(object sender, EventArgs args)
    {
        Debug.Log("Interstitial HandleAdClosed event received");
        IsFullSceenAddVisible = false;
        LoadInterstitial();
        ShowBanner();
        StartCoroutine(WaitForFocussedAfterVideoClosed(false));
    }


    /// <summary>
    /// Shared by every show and close path. It waits while the app is unfocused and then five more
    /// frames before notifying, so listeners run after the ad's overlay has gone.
    /// </summary>
    private IEnumerator WaitForFocussedAfterVideoClosed(bool rewardedVideo)
    {
        while (!Application.isFocused)
            yield return 0;

        for (var i = 0; i < 5; i++)
            yield return 0;

        if (OnVideoOrInterstitialClosed != null) OnVideoOrInterstitialClosed(rewardedVideo);
    }

    public void InterstitialHandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        Debug.Log("Interstitial HandleAdLeavingApplication event received");
    }

    //Banner methods

    public void InitBanner(string adUnitId, bool hide = false)
    {
        // BannerPresent is cleared until BannerHandleOnAdLoaded confirms a banner that fits; with
        // hide = true the banner loads but stays hidden.
        Debug.Log("INIT BANNER");
        BannerPresent = false;

        _admobBannerAdUnitId = adUnitId;
        _bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        _bannerRequest = new AdRequest.Builder().Build();

        _bannerView.OnAdLoaded -= BannerHandleOnAdLoaded;
        _bannerView.OnAdLoaded += BannerHandleOnAdLoaded;

        _bannerView.OnAdFailedToLoad -= BannerHandleOnAdFailedToLoad;
        _bannerView.OnAdFailedToLoad += BannerHandleOnAdFailedToLoad;

        _bannerView.OnAdOpening -= BannerHandleOnAdOpened;
        _bannerView.OnAdOpening += BannerHandleOnAdOpened;

        _bannerView.OnAdClosed -= BannerHandleOnAdClosed;
        _bannerView.OnAdClosed += BannerHandleOnAdClosed;

        _bannerView.OnAdLeavingApplication -= BannerHandleOnAdLeavingApplication;
        _bannerView.OnAdLeavingApplication += BannerHandleOnAdLeavingApplication;
        LoadBanner();
        if (hide) HideBanner();
    }

    /// <summary>
    /// Only computes and announces a height while BannerHeight is still -1; after the first call it
    /// does nothing.
    /// </summary>
    public void SetBannerHeightAccordingCalculation()
    {
        if (BannerHeight == -1)
        {
            BannerHeight = GetBannerHeightByCalculating();
            if (OnBannerHeightSet != null) OnBannerHeightSet(BannerHeight);
        }
    }

    public static void PauseBanner()
    {
        _bannerPaused = true;
        HideBanner();
    }

    public static void UnPauseBanner()
    {
        _bannerPaused = false;
        ShowBanner();
    }

    /// <summary>
    /// Sets the height to 0 and announces it, so listeners release the space reserved for the
    /// banner.
    /// </summary>
    public static void DisableBannerPermanently()
    {
        Debug.Log("ADS: DisableBannerPermanently");
        BannerHeight = 0;
        _permanentBannerHide = true;
        HideBanner();
        if (OnBannerHeightSet != null) OnBannerHeightSet(BannerHeight);
    }

    public static void ShowBanner()
    {
        Debug.Log("BANNER: SHOW TRY");
        // Each of the four conditions blocks showing on its own: no banner view, disabled
        // permanently, paused, or no fitting banner loaded.
        if (_bannerView == null || _permanentBannerHide || _bannerPaused || !BannerPresent)
            return;

        Debug.Log("BANNER SHOW SUCCEEDED");
        _bannerView.Show();
    }

    public static void HideBanner()
    {
        if (_bannerView == null)
            return;

        _bannerView.Hide();
    }

    /// <summary>
    /// If no banner view exists, InitBanner creates one and calls back into this method. The second
    /// call finds a view and loads, so the recursion goes only one level deep.
    /// </summary>
    private void LoadBanner()
    {
        Debug.Log("BANNER: LoadBanner");

        if (_bannerView == null)
        {
            InitBanner(_admobBannerAdUnitId);
            return;
        }

        _bannerView.LoadAd(_bannerRequest);
        _bannerView.SetPosition(AdPosition.Bottom);
    }

    /// <summary>
    /// Returns 0 before InitBanner has run.
    /// </summary>
    public static float GetBannerHeightInPixels()
    {
        if (_bannerView == null)
            return 0;

        return _bannerView.GetHeightInPixels();
    }

    public static float GetBannerWidthInPixels()
    {
        if (_bannerView == null)
            return 0;

        return _bannerView.GetWidthInPixels();
    }

    /// <summary>
    /// Reloads after a delay; the banner is then shown again unless it was disabled permanently,
    /// is paused, or no banner that fits has loaded.
    /// </summary>
    private IEnumerator LoadNewBannerDeferred(float timeDeferred)
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 delays the reload.
        Debug.Log("WAIT BANNER LOADING DEFERRED");
        yield return new WaitForSeconds(timeDeferred);

        LoadBanner();
        ShowBanner();
    }

    /// <summary>
    /// The first load fixes BannerHeight. A later banner taller than that height is hidden, marked
    /// not present and retried in 5 seconds. For example, a fixed height of 150 and a new banner of
    /// 165 gives 165 &gt; 150, so it is rejected; both numbers include the 1.1 factor.
    /// </summary>
    public void BannerHandleOnAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("Banner HandleAdLoaded event received");
        Debug.Log("Banner HEIGHT: " + GetBannerHeightInPixels());
        Debug.Log("Banner WIDTH: " + GetBannerWidthInPixels());
        Debug.Log("Banner definitive HEIGHT: " + GetBannerHeightByCalculating());
        BannerPresent = true;
        if (BannerHeight == -1)
        {
            BannerHeight = GetBannerHeightByCalculating();
            if (OnBannerHeightSet != null) OnBannerHeightSet(BannerHeight);
        }

        if (GetBannerHeightByCalculating() > BannerHeight)
        {
            Debug.Log(string.Format("BANNER TOO LARGE  {0}//{1}", GetBannerHeightByCalculating(), BannerHeight));
            _bannerLoaded = false;
            BannerPresent = false;
            HideBanner();
            StartCoroutine(LoadNewBannerDeferred(5));
        }
        else
        {
            _bannerLoaded = true;
        }
    }

    /// <summary>
    /// On a failed first load the height is still fixed, using the estimate in
    /// GetBannerHeightByCalculating, so layout is not left waiting; a retry follows in 10 seconds.
    /// </summary>
    public void BannerHandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Banner HandleFailedToReceiveAd event received with message: " + args.Message);
        // Handle the ad failed to load event.
        _bannerLoaded = false;
        if (BannerHeight == -1)
        {
            BannerHeight = GetBannerHeightByCalculating();
            if (OnBannerHeightSet != null) OnBannerHeightSet(BannerHeight);
        }

        StartCoroutine(LoadNewBannerDeferred(10));
    }


    public void BannerHandleOnAdOpened(object sender, EventArgs args)
    {
        Debug.Log("Banner HandleAdOpened event received");
        if (OnBannerAdOpened != null) OnBannerAdOpened();
    }

    public void BannerHandleOnAdClosed(object sender, EventArgs args)
    {
        Debug.Log("Banner HandleAdClosed event received");
        if (OnBannerAdClosed != null) OnBannerAdClosed();
    }

    public void BannerHandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        Debug.Log("Banner HandleAdLeavingApplication event received");
    }


    // Calculates the banner height
    private static int GetBannerHeightByCalculating()
    {
        // Returns 0 when the banner is disabled for good, so reserved space collapses and no
        // banner counts as too large.
        if (_permanentBannerHide)
            return 0;

        float adHeightInPixels = GetBannerHeightInPixels();
        // Under 10 pixels counts as not measured, and the height is then estimated from the
        // screen.
        if (adHeightInPixels < 10)
        {
            var dpi = Screen.dpi;
            // Uses 280 dpi when Screen.dpi reports 0 or less.
            if (dpi < 1) dpi = 280;
            float adHeightInDPI;
            // Screen.height / dpi gives the screen height in inches. Up to 4.5 inches uses a 50 dp
            // banner, larger screens 90 dp.
            if (Screen.height / dpi <= 4.5f)
                adHeightInDPI = 50;
            else
                adHeightInDPI = 90;

            // Converts dp to pixels at 160 dpi per dp unit. For example, dpi 320 and height 1920
            // gives 6 inches, so 90 dp times 2 is 180 px.
            adHeightInPixels = adHeightInDPI * (dpi / 160);
            Debug.Log("adHeightInDPI Banner: " + adHeightInDPI);
            Debug.Log("adHeightInDPI Pixels: " + adHeightInPixels);
            Debug.Log("adheight: Screen height: " + Screen.height);
            Debug.Log("adwidth: Screen width: " + Screen.width);
            Debug.Log("adDPI: Screen width: " + Screen.width);
        }

        // Adds a 10% margin: 180 px becomes 198. With no dpi reported and height 1200, 1200/280 ≈
        // 4.29 inches gives 50 × 1.75 = 87.5 px, times 1.1 is 96.25, which rounds to 96.
        adHeightInPixels *= 1.1f;

        Debug.Log("GET BANNER HEIGHT: " + (int) Math.Round(adHeightInPixels, 0));

        return (int) Math.Round(adHeightInPixels, 0);
    }
}
