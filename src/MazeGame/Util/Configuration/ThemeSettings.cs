/*
 * Static legal links and ad identifiers. Each ad unit getter returns a fixed ID while
 * AppSettings.IsRunningAsBeta is true, and the release value otherwise. The app ID getter has no
 * beta branch, so it returns the same value in every build.
 */
using UnityEngine;

namespace MazeGame.Util.Configuration
{
    public static class ThemeSettings
    {
        public const string PrivacyPolicyLink = "http://www.studio.example/privacypolicy.php?utm_source=com.amazing.zaltevik";
        public const string TermsAndConditionsLink = "http://www.studio.example/termsconditions.php?utm_source=com.amazing.zaltevik";

        public static string AdmobAppId
        {
            get
            {
                return "YOUR_ADMOB_APP_ID";
            }
        }

        public static string BannerAdId
        {
            get
            {
                if (AppSettings.IsRunningAsBeta)
                {
                    return "ca-app-pub-3940256099942544/6300978111";
                }

                return "YOUR_BANNER_AD_UNIT_ID";
            }          
        }

        public static string InterstitialAdId
        {
            get
            {
                if (AppSettings.IsRunningAsBeta)
                {
                    return "ca-app-pub-3940256099942544/1033173712";
                }

                return "YOUR_INTERSTITIAL_AD_UNIT_ID";
            }
        }

        public static string RewardedAdId
        {
            get
            {
                if (AppSettings.IsRunningAsBeta)
                {
                    return "ca-app-pub-3940256099942544/5224354917";
                }

                return "YOUR_REWARDED_AD_UNIT_ID";
            }
        }
    }   
}
