// Stands in for Google Mobile Ads: ads load at once; Show raises what the real service raises and prints a line.
// With the device offline (Host.Device.Online), a load fails a frame later with the SDK's network error and no ad is ready to show.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Imitates the ad views. A load succeeds at once and raises OnAdLoaded before it returns,
    /// unless Network finds the device offline; then the failure event is queued on the main-thread
    /// scheduler. Interstitial and rewarded ads are used up by one Show, which raises all their
    /// events in order within the call.
    /// </summary>
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    // The device's network as the SDK sees it.
    static class Network
    {
        public static bool Online => UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;

        // Offline, the load fails: its event comes at the next frame, as the SDK's callbacks do.
        public static bool LoadFails(object ad, Func<EventHandler<AdFailedToLoadEventArgs>> failed)
        {
            if (Online)
            {
                return false;
            }
            Console.WriteLine("[Ads] load failed: Network Error");
            System.Threading.Tasks.Task.Factory.StartNew(() => failed()?.Invoke(ad, new AdFailedToLoadEventArgs { Message = "Network Error" }),
                System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, UnityEngine.Host.MainThread.Instance);
            return true;
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Console.WriteLine("[Ads] initialized " + appId);
        }
    }

    public class BannerView
    {
        private readonly string _adUnitId;
        private bool _loaded;
        private bool _shown = true;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        /// <summary>
        /// adSize and position are ignored, and GetHeightInPixels assumes a smart banner whatever
        /// size is passed.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _adUnitId = adUnitId;
        }

        // A loaded banner shows unless hidden, as the real view does.
        public void LoadAd(AdRequest request)
        {
            if (Network.LoadFails(this, () => OnAdFailedToLoad))
            {
                return;
            }
            _loaded = true;
            Console.WriteLine("[Ads] banner loaded " + _adUnitId + (_shown ? " (shown)" : ""));
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Empty here, while the real view moves the banner.
        /// </summary>
        public void SetPosition(AdPosition adPosition)
        {
        }

        public void Show()
        {
            if (_loaded && !_shown)
            {
                Console.WriteLine("[Ads] banner shown " + _adUnitId);
            }
            _shown = true;
        }

        public void Hide()
        {
            _shown = false;
        }

        // A smart banner is as wide as the screen and 32, 50 or 90 dp high by screen height.
        public float GetHeightInPixels()
        {
            float density = UnityEngine.Screen.dpi >= 1 ? UnityEngine.Screen.dpi / 160f : 1f;
            float screenDp = UnityEngine.Screen.height / density;
            return (screenDp <= 400 ? 32 : screenDp <= 720 ? 50 : 90) * density;
        }

        public float GetWidthInPixels()
        {
            return UnityEngine.Screen.width;
        }
    }

    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (Network.LoadFails(this, () => OnAdFailedToLoad))
            {
                return;
            }
            _loaded = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public bool IsLoaded()
        {
            return _loaded && Network.Online;
        }

        public string MediationAdapterClassName()
        {
            return "com.google.ads.mediation.admob.AdMobAdapter";
        }

        // An interstitial is shown once: opening, then closed when the user dismisses it.
        public void Show()
        {
            if (!IsLoaded())
            {
                return;
            }
            _loaded = false;
            Console.WriteLine("[Ads] interstitial shown " + _adUnitId);
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _instance;
        private string _adUnitId;
        private bool _loaded;

        static RewardBasedVideoAd()
        {
            UnityEngine.Host.PlayerLoop.Resetting += () => _instance = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get { return _instance ?? (_instance = new RewardBasedVideoAd()); }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _adUnitId = adUnitId;
            if (Network.LoadFails(this, () => OnAdFailedToLoad))
            {
                return;
            }
            _loaded = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded(this, EventArgs.Empty);
            }
        }

        public bool IsLoaded()
        {
            return _loaded && Network.Online;
        }

        public string MediationAdapterClassName()
        {
            return "com.google.ads.mediation.admob.AdMobAdapter";
        }

        // The video plays to the end: opening, started, rewarded, closed; it must be loaded again after.
        public void Show()
        {
            if (!IsLoaded())
            {
                return;
            }
            _loaded = false;
            Console.WriteLine("[Ads] rewarded video shown " + _adUnitId);
            if (OnAdOpening != null)
            {
                OnAdOpening(this, EventArgs.Empty);
            }
            if (OnAdStarted != null)
            {
                OnAdStarted(this, EventArgs.Empty);
            }
            if (OnAdRewarded != null)
            {
                // The reward is always type "Reward" with amount 1 here, where the real one comes
                // from the ad unit's settings.
                OnAdRewarded(this, new Reward { Type = "Reward", Amount = 1 });
            }
            if (OnAdClosed != null)
            {
                OnAdClosed(this, EventArgs.Empty);
            }
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
    public static class UnityAds
    {
        /// <summary>
        /// Empty here: the consent flag is neither kept nor passed on.
        /// </summary>
        public static void SetGDPRConsentMetaData(bool consent)
        {
        }
    }
}
