/*
 * Holds app-wide constants and lazily built settings. Interstitial delays are parsed once from
 * remote "level-seconds" strings and chosen by the player's highest unlocked level. The digits of
 * the bundle version are cached in versionCode and decide whether the build counts as beta.
 */
using System.Collections.Generic;using System.Text.RegularExpressions;using UnityEngine;
public class AppSettings : MonoBehaviour {
    public enum Platform {ANDROID, IOS, EDITOR}
    public static Platform CurrentRunningPlatform { get; private set; }
    public const int CURRENT_BUILD_VERSION = 16;
    public const string PACKAGE_NAME = "com.example.zaltevik";

    /// <summary>
    /// Stays below 1 until parsed. A version with no digits, or too many for an int, leaves it at
    /// 0, so parsing is retried on every read.
    /// </summary>
    private static int versionCode = -1;
    public const string LEVELEDITOR_DEFAULTWORLD = "1";

    private void Awake(){
        SetPlatform();
        Screen.fullScreen = true;
    }

    public static string AdincubeID {
        get { return adincubeID; }
    }
    public static string AdincubeIosID {
        get { return adincubeIosID; }
    }
    public const string SHARE_APP_URL = "http://zaltevik.example";
    private static string adincubeID = "YOUR_ADINCUBE_ID";
    private static string adincubeIosID = "YOUR_ADINCUBE_IOS_ID";

    public static bool DoShowBanner {
        get { return doShowBanner; }
    }
    private static bool doShowBanner = true;

    public static int SecondsDelayBeforeFirstInterstitialAfterStartup {
        get {
            // Parsed only on first read, so later changes to the remote string are not picked up.
            if (SecondsDelayInterstitialAtStarup == null) {
                SecondsDelayInterstitialAtStarup = ConvertRemoteSettingToDictionaryIntInt(RemoteSettings.Settings.SecondsDelayBeforeInterstitialAfterStartup);
            }
            // Defaults to 33 seconds when no key is at or below the level. Each pair whose key the
            // level reaches overwrites result, so the last one enumerated wins: for "0-30,5-60",
            // level 3 gives 30 and level 7 gives 60.
            int result = 30 + 3;

            foreach (var kv in SecondsDelayInterstitialAtStarup) {
                if (MazeGame.Managers.UserDataManager.MaximumUnlockedLevel >= kv.Key) {
                    result = kv.Value;
                }
            }

            return result;
        }
    }
    private static Dictionary<int, int> SecondsDelayInterstitialAtStarup;

    public static int SecondsDelayBetweenInterstials {
        get {
            if (SecondsDelayBetween2Interstitials == null) {
                SecondsDelayBetween2Interstitials = ConvertRemoteSettingToDictionaryIntInt(RemoteSettings.Settings.SecondsDelayBetweenInterstitials);
            }
            // Same lookup as the startup delay, with the same 33-second default.
            int result = 30 + 3;

            foreach (var kv in SecondsDelayBetween2Interstitials) {
                if (MazeGame.Managers.UserDataManager.MaximumUnlockedLevel >= kv.Key) {
                    result = kv.Value;
                }
            }

            return result;
        }
    }
    private static Dictionary<int, int> SecondsDelayBetween2Interstitials;

    /// <summary>
    /// Turns comma-separated "key-value" pairs into a dictionary, so "0-30,5-60" becomes {0:30,
    /// 5:60}. Empty or malformed pairs such as "7" or "a-3" are skipped, while a repeated key makes
    /// Add throw.
    /// </summary>
    private static Dictionary<int, int> ConvertRemoteSettingToDictionaryIntInt(string remoteDataInput) {
        Dictionary<int, int> result = new Dictionary<int, int>();

        if (string.IsNullOrEmpty(remoteDataInput)) {
            return result;
        }
        string[] parts = remoteDataInput.Split(',');
        foreach (string part in parts) {
            if (string.IsNullOrEmpty(part)) {
                continue;
            }
            string[] subParts = part.Split('-');
            int key;
            int value;
            if (subParts.Length == 2 && int.TryParse(subParts[0], out key) && int.TryParse(subParts[1], out value)) {
                result.Add(key, value);
            }
        }

        return result;
    }

    public static bool IsRunningAsBeta {
        get {
            if (versionCode < 1) {
                SetCurrentBundleVersionCode();
            }

            // An odd digit string marks a beta build: "1.2.3" becomes 123, which is odd.
            return versionCode % 2 != 0;
        }
    }

    public static void SetCurrentBundleVersionCode() {
        int.TryParse(Regex.Replace(Application.version, "[^0-9]", string.Empty), out versionCode);
    }

    public static int GetCurrentVersionCode() {
        if (versionCode < 1) {
            SetCurrentBundleVersionCode();
        }

        return versionCode;
    }

    private void SetPlatform() {
        CurrentRunningPlatform = Platform.ANDROID;
    }
}
