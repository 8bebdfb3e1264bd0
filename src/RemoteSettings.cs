/*
 * Keeps one static RemoteDefinitions object filled with built-in defaults, and overwrites its
 * public fields with Firebase Remote Config values whose keys match the field names. Awake waits
 * for AnalyticsHandler to report that Firebase is ready; the handler then copies the values
 * already available and starts a fetch, and regaining focus starts another fetch. When a fetch
 * ends with a successful last-fetch status, the fetched values are activated and copied again,
 * IsDataRetrievedFromFirebase is set and OnRemoteSettingsRetrieved is raised, so listeners should
 * read Settings after that event. Beta builds also log every remote key and local field.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Firebase;
using Firebase.RemoteConfig;
using MazeGame.Util.Logging;
using UnityEngine;


// Firebase integration
public class RemoteDefinitions
{
    /// <summary>
    /// Defaults stay in force for any field whose name has no remote key. Field names must match
    /// remote keys exactly because the loader pairs them by reflection on names, so renaming a
    /// field cuts it off from its key.
    /// </summary>
    public RemoteDefinitions()
    {
        start_delay_firsttime = 100000;
        start_freq = 10000;
        min_sec_between_promo = 10000;
        min_sec_installation_promo = 10000;
        min_sec_between_rewarded_video = 250;
        popups_at_start = "";
        popups_at_complete_level = "";
        popups_at_fail_level = "NoAds";
        popups_at_closeapp = "";
        SecondsDelayBetweenInterstitials = "1-240,10-60,30-30,50-10";
        SecondsDelayBeforeInterstitialAfterStartup = "1-240,10-60,30-30,50-10";
        LevelCompleteFlow = "levelselection";
        SwipeType = "swipe";
    }
    // Time delay before showing start-popup for the first time
    public Int64 start_delay_firsttime;
    // Time delay before showing start-popup when it is not the first time
    public Int64 start_freq;
    // Time delay between two promotions
    public Int64 min_sec_between_promo;
    // Time delay between showing an INSTALLATION popup
    public Int64 min_sec_installation_promo;
    // Time delay between showing a rewarded video popup
    public Int64 min_sec_between_rewarded_video;
    // List on where to put popups in the flow
    public string popups_at_start;
    public string popups_at_complete_level;
    public string popups_at_fail_level;
    public string popups_at_closeapp;
    public string SecondsDelayBetweenInterstitials;
    public string SecondsDelayBeforeInterstitialAfterStartup;
    public string LevelCompleteFlow;
    public string SwipeType;
}

public class RemoteSettings : MonoBehaviour
{
    public delegate void onRemoteSettingsRetrieved();
    public static onRemoteSettingsRetrieved OnRemoteSettingsRetrieved;

    /// <summary>
    /// Passed to FetchAsync as the cache expiration in hours; at 0 a fetch does not accept
    /// previously cached values as fresh.
    /// </summary>
    private static double intervalHoursBetweenFetches = 0;   // Hours between a refetch, before the data is outdated
    private static RemoteDefinitions settings = new RemoteDefinitions();


    #region SETTINGS

    /// <summary>
    /// Returns the same instance each time; loads update it in place, so a held reference sees
    /// later values.
    /// </summary>
    public static RemoteDefinitions Settings
    {
        get { return settings;}
    }

    #endregion
    
    /// <summary>
    /// Set only after a successful fetch and never cleared.
    /// </summary>
    public bool IsDataRetrievedFromFirebase;
    

    private void Awake()
    {
       AnalyticsHandler.OnFirebaseInitialized += InitializeRemoteSettings;
    }
    
    /// <summary>
    /// Only gaining focus triggers a refetch, and only after Firebase has reported initialization.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        Debug.Log("OnApplicationPause NotificationsSet: " + focus);
        
        if (focus && AnalyticsHandler.IsFirebaseInitialized)
        {
            FetchDataAsync();
        }
    }

    private void InitializeRemoteSettings()
    {
        // Map Firebase to live settings or if fetch fails use defaults
        LoadFirebaseToLiveSettings();
        
        // Fetch data from Firebase

        FetchDataAsync();
    }

    private Task FetchDataAsync()
    {
        // Async call to Firebase to fetch data and call "FetchComplete"

        if (!AnalyticsHandler.IsFirebaseInitialized)
        {
            return null;
        }
        
       Debug.Log(" Firebase Fetching data...");
        System.Threading.Tasks.Task fetchTask = Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(intervalHoursBetweenFetches));
       return fetchTask.ContinueWith(FetchComplete);
    }

    private void FetchComplete(Task fetchTask)
    {

        // The task state is only logged; whether values are applied depends on
        // Info.LastFetchStatus, and only Success activates and reloads them.
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Firebase  Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Firebase  Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Firebase  Fetch completed successfully!");
        }

        var info = Firebase.RemoteConfig.FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case Firebase.RemoteConfig.LastFetchStatus.Success:
                Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(String.Format("Firebase  Remote data loaded and ready (last fetch time {0}).", info.FetchTime));
                LoadFirebaseToLiveSettings();
                IsDataRetrievedFromFirebase = true;
                if (OnRemoteSettingsRetrieved != null)
                {
                    OnRemoteSettingsRetrieved();
                }
                break;
            case Firebase.RemoteConfig.LastFetchStatus.Failure:
                // Failure reasons other than Error and Throttled log nothing.
                switch (info.LastFetchFailureReason)
                {
                    case Firebase.RemoteConfig.FetchFailureReason.Error:
                        Debug.Log("Firebase  Fetch failed for unknown reason");
                        break;
                    case Firebase.RemoteConfig.FetchFailureReason.Throttled:
                        Debug.Log("Firebase  Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case Firebase.RemoteConfig.LastFetchStatus.Pending:
                Debug.Log("Firebase  Latest Fetch call still pending.");
                break;
        }

        // Runs whatever the fetch result was.
        DisplayAllKeys();
    }

    private void DisplayAllKeys()
    {
        // Logs only in beta builds; for each local field it prints the remote value under the
        // field's name, which shows which fields have a matching key.
        if (!AppSettings.IsRunningAsBeta)
        {
            return;
        }
        
        {
            Debug.Log("Firebase Current Keys:");

            foreach (string key in Firebase.RemoteConfig.FirebaseRemoteConfig.Keys)
            {
                Debug.Log(String.Format("Firebase REMOTE key: {0} value: {1}", key, Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(key).StringValue));
            }

            foreach (FieldInfo f in settings.GetType().GetFields())
            {
                Debug.Log(String.Format("FIREBASE LOCAL key: {0} with type: {1}", f.Name, f.FieldType));
                Debug.Log(String.Format("FIREBASE LOCAL key: {0} with value: {1}", f.Name, Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(f.Name).StringValue));
            }

        }
    }

    private static void LoadFirebaseToLiveSettings()
    {
        foreach (FieldInfo f in settings.GetType().GetFields())
        {
            Debug.Log(String.Format("FIREBASE LOAD key: {0} with value: {1}", f.Name, Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(f.Name).StringValue));
            // Fields whose names are not among the remote keys keep their current value; the rest
            // are read with the getter that matches their declared type.
            if (!doesKeyExist(f.Name)) continue;
            // Matches on the full type name, so Int64, String, Boolean and Double are the only
            // types read; a field of any other type is only logged.
            switch (f.FieldType.ToString())
            {
                case "System.Int64":
                    f.SetValue(settings, Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(f.Name).LongValue);
                    break;
                case "System.String":
                    f.SetValue(settings, Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(f.Name).StringValue);
                    break;
                case "System.Boolean":
                    f.SetValue(settings, Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(f.Name).BooleanValue);
                    break;
                case "System.Double":
                    f.SetValue(settings, Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue(f.Name).DoubleValue);
                    break;
                default:
                    Debug.Log("FIREBASE REMOTE KEY NOT CONFIGURED LOCALLY!");
                    break;
            }
        }
    }

    /// <summary>
    /// Linear, case-sensitive scan of the remote key list, run once per field.
    /// </summary>
    private static bool doesKeyExist(string key)
    {
        foreach (var item in Firebase.RemoteConfig.FirebaseRemoteConfig.Keys)
        {
            if (key == item)
            {
                return true;
            }
        }

        return false;
    }
}
