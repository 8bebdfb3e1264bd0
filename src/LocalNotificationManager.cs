/*
 * Schedules reminder notifications, timed from the player's first startup, each time the app is
 * paused into the background. It also handles the notification events that deliver the coin
 * reward. On enable it registers badge, sound and alert types and subscribes to the plugin's
 * notification events. On pause, SetLocalNotifications cancels anything it scheduled before and
 * queues up to two reminders, one for 24 hours and one for 7 days after first startup.
 * SetNotification picks each reminder's message in priority order: coins, then stars, then a
 * generic plea. The persisted NotificationCoinsEarned and NotificationsHaveBeenSet keys carry
 * state between sessions, and the chosen goal travels inside the notification's user info so that
 * AppendNotificationResult can act on it later.
 */
using System;
using MazeGame.Managers;
using MazeGame.Util.Logging;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class LocalNotificationManager : Manager<LocalNotificationManager>
{
    /// <summary>
    /// Limits the coins message to the first notification scheduled in each SetLocalNotifications
    /// call, which resets it. If both reminders are queued, only the 24-hour one can offer coins,
    /// and the 7-day one falls through to stars or the plea.
    /// </summary>
    bool _coinsNotificationSetThisSession = false;

    /// <summary>
    /// InitLocalNotifications overwrites this at every OnEnable, so whatever the inspector holds
    /// does not reach registration.
    /// </summary>
    [SerializeField, EnumMaskField(typeof(NotificationType))]
    NotificationType  m_notificationType;

    /// <summary>
    /// Subscribes here and unsubscribes the same five handlers in OnDisable, so disabling and
    /// re-enabling the component does not attach the handlers twice.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("NOTIFICATION: REGISTERING CALLBACKS");
        
        // Initialize Notification settings
        InitLocalNotifications();

        NotificationService.DidFinishRegisterForRemoteNotificationEvent     += DidFinishRegisterForRemoteNotificationEvent;
        NotificationService.DidLaunchWithLocalNotificationEvent             += DidLaunchWithLocalNotificationEvent;
        NotificationService.DidLaunchWithRemoteNotificationEvent            += DidLaunchWithRemoteNotificationEvent;
        NotificationService.DidReceiveLocalNotificationEvent                += DidReceiveLocalNotificationEvent;
        NotificationService.DidReceiveRemoteNotificationEvent               += DidReceiveRemoteNotificationEvent;
    }

    private void OnDisable()
    {
        NotificationService.DidFinishRegisterForRemoteNotificationEvent     -= DidFinishRegisterForRemoteNotificationEvent;
        NotificationService.DidLaunchWithLocalNotificationEvent             -= DidLaunchWithLocalNotificationEvent;
        NotificationService.DidLaunchWithRemoteNotificationEvent            -= DidLaunchWithRemoteNotificationEvent;
        NotificationService.DidReceiveLocalNotificationEvent                -= DidReceiveLocalNotificationEvent;
        NotificationService.DidReceiveRemoteNotificationEvent               -= DidReceiveRemoteNotificationEvent;
    }

    /// <summary>
    /// Reminders are only scheduled when the app goes to the background (pause true). Resuming does
    /// nothing here; the next pause cancels and reschedules.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        Debug.Log("OnApplicationPause NotificationsSet: " + pause.ToString());

	    // Banner ad click calls pause (its a leaving app event), so dont set notifications
	    // if the pause was caused by that
	    if (pause && !AdvertisingManager.Instance.IsBannerClicked)
	    {
	        SetLocalNotifications();
	    }
    }

    #region Notifciations Methods
    void InitLocalNotifications()
    {
        m_notificationType     = NotificationType.Badge | NotificationType.Sound | NotificationType.Alert;
        //Request to register for notification services
        RegisterNotificationTypes(m_notificationType);
        // Logs the mask that was requested, not the types the user actually granted.
        DisplayRegisteredNotificationTypes(m_notificationType);
    }

    /// <summary>
    /// Does nothing in the editor. Otherwise it replaces all earlier reminders with new ones
    /// computed from first startup, so repeated pauses do not pile up duplicates.
    /// </summary>
    public void SetLocalNotifications()
    {
        if (AppSettings.CurrentRunningPlatform == AppSettings.Platform.EDITOR)
        {
            return;
        }

        Debug.Log("SET LOCAL NOTIFICATIONS");

        // The flag is persisted, so reminders scheduled in an earlier session are also cancelled.
        // It is reset to 0 here and set back to 1 by whichever SetNotification branch runs.
        if (PlayerPrefs.GetInt("NotificationsHaveBeenSet", 0) == 1)
        {
            Debug.Log("CANCELLING NOTIFICATIONS PREVIOUSLY SET");
            CancelAllLocalNotifications();
            PlayerPrefs.SetInt("NotificationsHaveBeenSet", 0); //We are setting a new one
            // Cancel logged
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.NotificationsCancelled);
        }
        _coinsNotificationSetThisSession = false;
        // The stored first-startup value is read as the 64-bit form produced by DateTime.ToBinary,
        // which DateTime.FromBinary turns back into a date.
        long timeFirstStartUp = Convert.ToInt64(UserDataManager.TimeFirstStartUp);
        DateTime nextDate = DateTime.FromBinary(timeFirstStartUp).AddHours(24); //24 hours later
        Debug.Log("Date now: " + DateTime.Now.ToLongDateString());
        Debug.Log("Date now: " + DateTime.Now.ToLongTimeString()); 
        Debug.Log("Nextdate1: " + nextDate.ToLongDateString());
        Debug.Log("Nextdate1: " + nextDate.ToLongTimeString());
        // Example: first startup at 10:00 on day 1 and a pause at 20:00 the same day gives a
        // nextDate of 10:00 on day 2 and a difference of 14 hours, which is 50400 seconds.
        TimeSpan difference = nextDate.Subtract(DateTime.Now);
        Debug.Log("NOTIFICATION: TIME DIFFERENCE 24 hours: " + (int)difference.TotalSeconds);
        // Once the first 24 hours have passed, this reminder is skipped. The int cast drops any
        // fraction of a second.
        if(nextDate > DateTime.Now) SetNotification((int)difference.TotalSeconds, 1);
        // Same calculation for 7 days after first startup. From day 8 onward neither condition
        // holds and nothing is scheduled, even though earlier reminders were already cancelled
        // above.
        nextDate = DateTime.FromBinary(timeFirstStartUp).AddDays(7); //7 days after start
        Debug.Log("Nextdate2: " + nextDate.ToLongTimeString());
        difference = nextDate.Subtract(DateTime.Now);
        Debug.Log("NOTIFICATION: TIME DIFFERENCE 7 days: " + (int)difference.TotalSeconds);
        if (nextDate > DateTime.Now) SetNotification((int)difference.TotalSeconds, 7);
    }

    /// <summary>
    /// Schedules exactly one notification firing afterSeconds from now and tags it with its goal
    /// and a "DAY1" or "DAY7" label. The goal string is the contract with AppendNotificationResult.
    /// </summary>
    void SetNotification(int afterSeconds, int daysFromAppStart)
    {
        string resultIndex = "";
        // Uses the level being played if there is one, otherwise the highest unlocked level, to
        // look up the star target.
        int starsForNextBonusLevel = WorldLevelDefinitionManager.Instance.GetStarsNeededNextBonusTrack(LevelManager.Instance.CurrentActiveLevel == null ? UserDataManager.MaximumUnlockedLevel : LevelManager.Instance.CurrentActiveLevel.CurrentLevelNr);
        // If the player already has at least the target, this is zero or negative, which still
        // passes the under-12 test below.
        int starsUntilNextLevelMilestone = starsForNextBonusLevel - StarManager.Instance.GetAllReceivedStars();

        // If we can actually get some coins, that increase may be at stake:
        if (!_coinsNotificationSetThisSession && PlayerPrefs.GetInt("NotificationCoinsEarned", 0) < 150)
        {
            // The key defaults to 0 when missing. AppendNotificationResult writes 250 once a coins
            // notification is opened, which keeps this branch from being chosen again.
            _coinsNotificationSetThisSession = true;
            // This text must match the 250 coins actually granted in AppendNotificationResult.
            string coinsReward = 250.ToString();
            // "EarnCoins" becomes userInfo["notificationGoal"], the value AppendNotificationResult
            // switches on to grant the reward.
            resultIndex = ScheduleLocalNotification(CreateNotification(afterSeconds, string.Format("DAY{0}", daysFromAppStart),"ZALTEVIK", string.Format("Finish 1 level to get {0} XTRA COINS!", coinsReward), "EarnCoins"));

            // IDs are only kept in memory. Later cancellation goes through
            // CancelAllLocalNotifications rather than this list.
            m_scheduledNotificationIDList.Add(resultIndex);
            //Notifications set logged
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.NotificationsSet, "NotificationType", "EarnCoins");
            // Makes the next SetLocalNotifications call cancel this notification before scheduling
            // new ones.
            PlayerPrefs.SetInt("NotificationsHaveBeenSet", 1); //We are setting a new one 

            Debug.Log("NOTIFICATION: Newly scheduled coins earned notification ID = " + resultIndex);
        }
        else if(starsUntilNextLevelMilestone < 12) //No coins, try the stars.
        {
            Debug.Log("Stars needed to unlock next bonus track: " + starsUntilNextLevelMilestone);

            // Example: a target of 40 stars and 35 received gives "Just 5 more stars to unlock
            // bonus levels!".
            resultIndex = ScheduleLocalNotification(CreateNotification(afterSeconds, string.Format("DAY{0}", daysFromAppStart), "ZALTEVIK", string.Format("Just {0} more stars to unlock bonus levels!", starsUntilNextLevelMilestone), "UnlockStars"));
            m_scheduledNotificationIDList.Add(resultIndex);
            //Notifications set logged
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.NotificationsSet, "NotificationType", "UnlockStars");
            PlayerPrefs.SetInt("NotificationsHaveBeenSet", 1); //We are setting a new one 
            Debug.Log("NOTIFICATION: Newly scheduled unlock notification ID = " + resultIndex);

        }
        else //No coins, no stars, go for the emotional
        {
            // Fallback used when coins were already offered this call or earned before, and the
            // player is 12 or more stars from the target.
            resultIndex = ScheduleLocalNotification(CreateNotification(afterSeconds, string.Format("DAY{0}", daysFromAppStart),"ZALTEVIK", string.Format("Help me escape this amazing room!!"), "HelpMe"));
            m_scheduledNotificationIDList.Add(resultIndex);
            //Notifications set logged
            AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.NotificationsSet, "NotificationType", "HelpMe");
            PlayerPrefs.SetInt("NotificationsHaveBeenSet", 1); //We are setting a new one 
            Debug.Log("NOTIFICATION: Newly scheduled help me notification ID = " + resultIndex);
        }
    }

    /// <summary>
    /// Fires within 10 seconds and checks stars before coins, the reverse of SetNotification. It
    /// creates the coins key with 0 only when the key is missing, and it never sets
    /// NotificationsHaveBeenSet.
    /// </summary>
    public void TestLocalNotification()
    {
        string resultIndex = "";
        int starsForNextBonusLevel = WorldLevelDefinitionManager.Instance.GetStarsNeededNextBonusTrack(LevelManager.Instance.CurrentActiveLevel == null ? UserDataManager.MaximumUnlockedLevel : LevelManager.Instance.CurrentActiveLevel.CurrentLevelNr);
        // The same star calculation as SetNotification, so the same zero-or-negative case applies.
        int difference = starsForNextBonusLevel - StarManager.Instance.GetAllReceivedStars();
        if (difference < 12)
        {
            Debug.Log("Stars needed to unlock next bonus track: " + difference);
            resultIndex = ScheduleLocalNotification(CreateNotification(10, "DAY1","ZALTEVIK", string.Format("Earn {0} stars to unlock bonus levels!", difference), "UnlockStars"));
            m_scheduledNotificationIDList.Add(resultIndex);
        }
        else if (!PlayerPrefs.HasKey("NotificationCoinsEarned"))
        {
            PlayerPrefs.SetInt("NotificationCoinsEarned", 0);
            string coinsReward = 250.ToString();
            resultIndex = ScheduleLocalNotification(CreateNotification(10, "DAY1","ZALTEVIK", string.Format("Finish 1 level to get {0} XTRA COINS!", coinsReward), "EarnCoins"));
            m_scheduledNotificationIDList.Add(resultIndex);
        }
        // When neither branch runs, nothing is scheduled and the empty ID is logged.
        Debug.Log("NOTIFICATION: Newly scheduled notification ID = " + resultIndex);
    }
    #endregion

    #region Native methods

    /// <summary>
    /// These wrappers forward directly to the plugin's notification service without adding any
    /// logic.
    /// </summary>
    void RegisterNotificationTypes(NotificationType _notificationTypes)
    {
        NPBinding.NotificationService.RegisterNotificationTypes(_notificationTypes);
    }

    NotificationType EnabledNotificationTypes()
    {
        return NPBinding.NotificationService.EnabledNotificationTypes();
    }

    void RegisterForRemoteNotifications()
    {
        NPBinding.NotificationService.RegisterForRemoteNotifications();
    }

    void UnregisterForRemoteNotifications()
    {
        NPBinding.NotificationService.UnregisterForRemoteNotifications();
    }

    string ScheduleLocalNotification(CrossPlatformNotification _notification)
    {
        return NPBinding.NotificationService.ScheduleLocalNotification(_notification);
    }

    void CancelLocalNotification(string _notificationID)
    {
        NPBinding.NotificationService.CancelLocalNotification(_notificationID);
    }

    void CancelAllLocalNotifications()
    {
        // Removes every local notification scheduled by the app, not only those whose IDs are in
        // m_scheduledNotificationIDList.
        NPBinding.NotificationService.CancelAllLocalNotification();
    }

    void ClearNotifications()
    {
        NPBinding.NotificationService.ClearNotifications();
    }
    #endregion



    #region Events

    /// <summary>
    /// All four notification events share AppendNotificationResult. The coin reward is therefore
    /// granted whether the app was launched from the notification or received it while running.
    /// </summary>
    private void DidLaunchWithLocalNotificationEvent(CrossPlatformNotification _notification)
    {
        Debug.Log("NOTIFICATION: Application did launch with local notification.");
        AppendNotificationResult(_notification);
    }

    private void DidLaunchWithRemoteNotificationEvent(CrossPlatformNotification _notification)
    {
        Debug.Log("NOTIFICATION: Application did launch with remote notification.");
        AppendNotificationResult(_notification);
    }

    private void DidReceiveLocalNotificationEvent(CrossPlatformNotification _notification)
    {
        Debug.Log("NOTIFICATION: Application received local notification.");
        AppendNotificationResult(_notification);
    }

    private void DidReceiveRemoteNotificationEvent(CrossPlatformNotification _notification)
    {
        Debug.Log("NOTIFICATION: Application received remote notification.");
        AppendNotificationResult(_notification);
    }

    private void DidFinishRegisterForRemoteNotificationEvent(string _deviceToken, string _error)
    {
        Debug.Log(string.Format("Request to register for remote notification finished. Error = {0}.", _error.GetPrintableString()));
        Debug.Log("NOTIFICATION: DeviceToken = " + _deviceToken);
    }

    /// <summary>
    /// Tests each flag bit separately because the mask can hold any combination of Badge, Sound and
    /// Alert.
    /// </summary>
    private void DisplayRegisteredNotificationTypes(NotificationType _notificationTypes)
    {
        if (_notificationTypes == NotificationType.None)
        {
            Debug.Log("NOTIFICATION: Registered for none of the notification types.");
            return;
        }

        //Log result
        Debug.Log("NOTIFICATION: Registered for following notification types:");
        if ((_notificationTypes & NotificationType.Badge) != NotificationType.None)
            Debug.Log("NOTIFICATION: Badge");
        if ((_notificationTypes & NotificationType.Sound) != NotificationType.None)
            Debug.Log("NOTIFICATION: Sound");
        if ((_notificationTypes & NotificationType.Alert) != NotificationType.None)
            Debug.Log("NOTIFICATION: Alert");
    }

    /// <summary>
    /// Reads the goal that CreateNotification stored in user info. Only "EarnCoins" changes game
    /// state: it persists 250 and sets the end-of-level bonus. All three known goals log a click
    /// event keyed by goal and day, such as "EarnCoins_AtDay" = "DAY7".
    /// </summary>
    private void AppendNotificationResult(CrossPlatformNotification _notification)
    {
        string alert    = _notification.AlertBody;
        string notificationID    = _notification.GetNotificationID();
        System.Collections.IDictionary userInfo = _notification.UserInfo;

        Debug.Log("NOTIFICATION: Alert = " + alert);
        string streamText = null;

        if (userInfo != null)
        {
            // streamText is empty only when user info exists; otherwise the log shows "NULL".
            streamText = string.Empty;

            //print user info
            object notificationGoal = userInfo["notificationGoal"];
            // A missing goal becomes an empty string, matches no case, and only the key listing
            // below runs.
            string notificationType = notificationGoal != null ? notificationGoal.ToString() : string.Empty;
            switch (notificationType)
            {
                case "EarnCoins":
                    Debug.Log("NOTIFICATION: USER GETS 250 COINS AFTER FINISHING LEVEL!");
                    // 250 is above the 150 threshold in SetNotification, so future reminders skip
                    // the coins message.
                    PlayerPrefs.SetInt("NotificationCoinsEarned", 250);
                    // The bonus is handed to the economy manager to pay out when a level ends.
                    EconomyManager.Instance.GetExtraCoinsEndOfLevel = 250;
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.NotificationsClicked, userInfo["notificationGoal"] + "_AtDay", userInfo["notificationAtDay"].ToString());
                    break;

                case "UnlockStars":
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.NotificationsClicked, userInfo["notificationGoal"] + "_AtDay", userInfo["notificationAtDay"].ToString());
                    break;

                case "HelpMe":
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.NotificationsClicked, userInfo["notificationGoal"] + "_AtDay", userInfo["notificationAtDay"].ToString());
                    break;
            }
            // Each key is cast to string. CreateNotification only ever adds string keys.
            foreach (string key in userInfo.Keys)
            {
                streamText += key + " : " + userInfo[key] + "\n";
            }
        }
        else
        {
            streamText = "NULL";
        }
        Debug.Log("NOTIFICATION: UserInfo = " + streamText);
    }

    /// <summary>
    /// Builds the notification without scheduling it. The two user-info entries, goal and day, are
    /// what AppendNotificationResult reads back when the notification is opened.
    /// </summary>
    private CrossPlatformNotification CreateNotification(long _fireAfterSec, string notificationAtDay, string title, string contentText, string notificationType, eNotificationRepeatInterval _repeatInterval = eNotificationRepeatInterval.NONE)
    {
        System.Collections.IDictionary _userInfoParams = new System.Collections.Generic.Dictionary<string, string>();
        _userInfoParams["notificationGoal"] = notificationType;
        _userInfoParams["notificationAtDay"] = notificationAtDay;

        // iOS Specific
        CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();
        _iOSProperties.HasAction    = true;
        // On iOS the message text is also used as the action label.
        _iOSProperties.AlertAction  = contentText;

        // Android Specific
        CrossPlatformNotification.AndroidSpecificProperties _androidProperties  = new CrossPlatformNotification.AndroidSpecificProperties();
        _androidProperties.ContentTitle = title;
        _androidProperties.TickerText = contentText;
        _androidProperties.LargeIcon = "bobbie.png";

        // Notification Request
        CrossPlatformNotification _notification = new CrossPlatformNotification();
        _notification.AlertBody         = contentText;
        // The fire time is relative to the moment of creation. Passing 50400 seconds makes it fire
        // 14 hours from now.
        _notification.FireDate          = System.DateTime.Now.AddSeconds(_fireAfterSec);
        _notification.RepeatInterval    = _repeatInterval;
        _notification.SoundName = "ReceiveCoins.wav";
        _notification.UserInfo          = _userInfoParams;
        _notification.iOSProperties     = _iOSProperties;
        _notification.AndroidProperties = _androidProperties;

        return _notification;
    }


    /// <summary>
    /// Collects the IDs returned by ScheduleLocalNotification. It is never cleared, so it grows
    /// with every scheduled notification during the session.
    /// </summary>
    System.Collections.ArrayList    m_scheduledNotificationIDList   = new System.Collections.ArrayList();
    #endregion
}
