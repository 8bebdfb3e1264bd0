/*
 * Sends gameplay analytics to four services: Unity Analytics, Firebase, Facebook and
 * GameAnalytics. Public static entry points check the global switch, apply once-only bookkeeping
 * through LevelManager where needed, and then call per-service private helpers that each build
 * their own parameter set. Awake starts GameAnalytics and Firebase, and a coroutine polls until
 * three init flags are set, then sends the startup events and drains a static queue of activity
 * events that were logged too early. Firebase-only work waits on the static OnFirebaseInitialized
 * event, and a second pair of coroutines keeps a running count of offline time in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using MazeGame.Managers;
using MazeGame.Util.Device;
using MazeGame.Util.Extensions;
using UnityEngine;

namespace MazeGame.Util.Logging
{
    public class AnalyticsHandler : MonoBehaviour
    {
        /// <summary>
        /// A compile-time switch. With it false, every public entry point and every GameAnalytics
        /// helper returns at once, and Awake skips GameAnalytics setup and the coin subscription.
        /// Firebase init, retention logging and offline tracking still run, because they do not
        /// read this flag.
        /// </summary>
        public const bool ANALYTICS_TURNED_ON = true;

        public delegate void FirebaseInitialized();

        /// <summary>
        /// Raised by ProcessAfterFirebaseInitialisation once Firebase reports its dependencies as
        /// Available. Handlers meant to run once remove themselves during the call.
        /// </summary>
        public static event  FirebaseInitialized OnFirebaseInitialized;
        
        [SerializeField] private RemoteSettings remoteSettings;
        
        /// <summary>
        /// Handle of the running TrackInternetEnabled coroutine. A pause or a new check uses it to
        /// stop the old tracker before another starts.
        /// </summary>
        private Coroutine internetDisabled;
        /// <summary>
        /// Loop condition for TrackInternetEnabled. CheckIfInternetDisabled sets it to true before
        /// starting the coroutine.
        /// </summary>
        private bool KeepTrackingInternetDisabled;

        /// <summary>
        /// Set by InitializeGameAnalytics. Together with FirebaseInitFinished and the Facebook
        /// flag, it decides whether default activity events are sent now or queued.
        /// </summary>
        private static bool GameAnalyticsInitFinished;
        /// <summary>
        /// Set when the Firebase dependency check finishes, whatever its result, so a failed check
        /// still lets the queue drain. Actual Firebase calls also need IsFirebaseInitialized.
        /// </summary>
        private static bool FirebaseInitFinished;

        public static bool IsAnalyticsTurnedOn
        {
            get { return ANALYTICS_TURNED_ON; }
        }

        /// <summary>
        /// Both flags are read only once, when the startup wait coroutine finishes polling. A true
        /// value makes it send the matching scenario to every service.
        /// </summary>
        public static bool LogSelectedWorldScenario { get; set; }
        public static bool LogTutorialScenario { get; set; }

        /// <summary>
        /// Each member's ToString result is the event name sent to Unity, Firebase and Facebook,
        /// and the first segment of the GameAnalytics design event id. Renaming a member changes
        /// the name that is reported.
        /// </summary>
        public enum LogType
        {
            NotificationsClicked,
            NotificationsSet,
            NotificationsCancelled,
            OpenFeedback,
            ShareButton,
            OpenSkins,
            OpenShop,
            OpenenedChest,
            HintUsed,
            LevelFailed,
            Interstitial,
            SkipLevel,
            RestartLevel,
            RestartLevelInGame,
            SecondsBeforePlayerMovesInLevel,
            SkinBought,
            TutorialActivated,
            AdRewardedShown,
            OnBoard_AppStart,
            OnBoard_PolicyAccepted,
            OnBoard_TutorStarted,
            OnBoard_TutorFinished,
            OnBoard_ButtonLevelSelectionPressed,
            OnBoard_FirstLevelStarted,
            InternetDisabled,
            HowLongUserReadTutorialText,
            LevelCompletedFlow,
            UserSwipeType,
            TutorialScenario,
            SwipeScenario
        }

        /// <summary>
        /// The member name becomes the tutorial event key in LogTutorialLevelEvent. The numeric
        /// values are never sent.
        /// </summary>
        public enum TutorialLevelLogType
        {
            TutorialLevelCompleted = 0,
            TutorialLevelStarted = 1
        }

        /// <summary>
        /// Gate for LogDefaultActivityEvent and LogScreen. It is true only when Facebook, Firebase
        /// and GameAnalytics have each finished initializing, whether or not Firebase ended up
        /// usable.
        /// </summary>
        private static bool AllSDKsFinishedInitialization
        {
            get
            {
                return FacebookManager.FacebookInitializationProcessFinished &&
                       FirebaseInitFinished &&
                       GameAnalyticsInitFinished;
            }
        }

        /// <summary>
        /// Scenario label attached to most events. Installs whose first build number is 9 or lower
        /// report OUTDATED, and later installs report UserDataManager.CurrentScenario. It is read
        /// at send time, so queued events carry the scenario that is current when the queue drains.
        /// </summary>
        private static string GetCurrentScenarioForReporting
        {
            get
            {
                if(UserDataManager.BuildVersionAtFirstInstall <= 9) 
                    return "OUTDATED";

                return UserDataManager.CurrentScenario;
            }
        }

        /// <summary>
        /// Uses the same build cut-off as the world scenario. Otherwise the stored integer is cast
        /// to TutorialManager.TutorialType and its member name is reported, or the bare number if
        /// no member matches.
        /// </summary>
        private static string GetCurrentTutorialScenarioForReporting
        {
            get
            {
                if(UserDataManager.BuildVersionAtFirstInstall <= 9) 
                    return "OUTDATED";
                
                return ((TutorialManager.TutorialType) UserDataManager.CurrentTutorialType).ToString();
            }
        }

        /// <summary>
        /// True only when the dependency check returned Available. Every Firebase helper returns
        /// early while it is false, so Firebase calls made before that point are dropped, not
        /// queued.
        /// </summary>
        public static bool IsFirebaseInitialized { get; set; }


        /// <summary>
        /// An activity event held back until all SDKs finish initializing. The level label is
        /// captured when the event is logged, while scenario, session and the other context is read
        /// later, when the event is pushed.
        /// </summary>
        class LogEventData
        {
            public LogType Activity;
            public string LevelNr;
            public string Parameter;
            public string ParamStringValue;
            /// <summary>
            /// -9999 marks "no integer value", the same sentinel that every helper below compares
            /// against.
            /// </summary>
            public int ParamIntValue = -9999;

            public LogEventData(LogType logType, string levelNr, string parameter = null,
                                string paramStringValue = null, int paramIntValue = -9999)
            {
                Activity = logType;
                Parameter = parameter;
                ParamStringValue = paramStringValue;
                ParamIntValue = paramIntValue;
                LevelNr = levelNr;
            }
        }

        /// <summary>
        /// First-in, first-out queue shared across the class. Awake replaces it with a new empty
        /// list, and ProcessLogDefaultEventsBacklog drains it after startup.
        /// </summary>
        private static List<LogEventData> _logEventData;

        /// <summary>
        /// The queue is created before anything else because any call below may log an event. Both
        /// Firebase handlers are attached before InitializeFirebase and the polling coroutine
        /// start, so they are in place when the event is raised.
        /// </summary>
        private void Awake()
        {
            _logEventData = new List<LogEventData>();

            if (IsAnalyticsTurnedOn)
            {
                // GameAnalytics is set up synchronously, so its init flag is already true when
                // Awake returns.
                InitializeGameAnalytics();
                // From here on, coin changes reach AnalyticsRoCoinsAmountChange. This subscription
                // is made only when analytics is on.
                Manager<EconomyManager>.Instance.OnChangeRoCoinData += AnalyticsRoCoinsAmountChange;
            }

            // Retention runs on every launch where Firebase becomes available. The handler removes
            // itself after one run.
            OnFirebaseInitialized += FirebaseLogEventForRetention;

            // FirebaseSetUserInformation writes this marker, so once it exists, later launches
            // skip the one-time user properties.
            if (!PlayerPrefs.HasKey("InitialFirebasePropertiesSet"))
            {
                OnFirebaseInitialized += FirebaseSetUserInformation;
            }

            InitializeFirebase();

            // Polls IsFirebaseInitialized and raises OnFirebaseInitialized. If the dependency
            // check never returns Available, the coroutine keeps polling and never raises the
            // event.
            StartCoroutine(ProcessAfterFirebaseInitialisation());

            Debug.Log("ANALYTICS TURNED ON? " + IsAnalyticsTurnedOn);

            // Offline tracking starts on PerformanceManager's app-start event and restarts on
            // every resume through OnApplicationPause.
            PerformanceManager.OnAppStarted += CheckIfInternetDisabled;
            StartCoroutine(WaitUntilAppLaunchedSomeTimeBeforeSendingSpecificEvents());
        }

        /// <summary>
        /// Pausing stops the offline tracker, so time spent in the background is not added to the
        /// counters. Resuming runs CheckIfInternetDisabled, which may report the stored totals and
        /// then starts a fresh tracker.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            Debug.Log("OnApplicationPause AnalyticsHandler: " + pause);
            
            if (pause)
            {
                if (internetDisabled != null)
                {   
                    StopCoroutine(internetDisabled);
                }
            }
            else
            {
                CheckIfInternetDisabled();
            }
        }

        /// <summary>
        /// Polls every 0.3 seconds until all three SDK flags are set. It then sends the startup
        /// events in a fixed order and only afterwards drains the queue, so queued events reach the
        /// services after the startup events.
        /// </summary>
        IEnumerator WaitUntilAppLaunchedSomeTimeBeforeSendingSpecificEvents()
        {
            while (!AllSDKsFinishedInitialization)
            {
                yield return new WaitForSeconds(.3f);
            }

            Debug.Log("ANALYTICS INIT READY");

            // The PlayerPrefs marker limits this to one send per install, even if SessionNr stays
            // 1 across several startups. All SDKs are ready at this point, so the call pushes
            // straight through instead of queueing. The remote flow setting goes out as the string
            // value.
            if (UserDataManager.SessionNr == 1 && !PlayerPrefs.HasKey("AnalyticsFirstSessionSent"))
            {
                PlayerPrefs.SetInt("AnalyticsFirstSessionSent", 1);
                LogDefaultActivityEvent(LogType.LevelCompletedFlow, "LevelCompletedFlow", RemoteSettings.Settings.LevelCompleteFlow);
            }

            // Version details go out only on a run where UserDataManager reports that the build
            // version changed.
            if (UserDataManager.CurrentBuildVersionChangedThisSession)
            {
                LogAppVersionDetails();
            }

            if (AnalyticsHandler.LogSelectedWorldScenario)
            {
                LogUserWorldScenario();
            }

            if (AnalyticsHandler.LogTutorialScenario)
            {
                LogUserTutorialScenario();
            }

            ProcessLogDefaultEventsBacklog();
        }

        /// <summary>
        /// Each service helper applies its own readiness check: Firebase needs
        /// IsFirebaseInitialized, Facebook needs FB.IsInitialized, and Unity sends without any
        /// check.
        /// </summary>
        private static void LogAppVersionDetails()
        {
            if (!IsAnalyticsTurnedOn) return;

            Debug.Log("ANALYTICS Log basic details app version");

            UnityLogAppVersionDetails();
            FirebaseLogAppVersionDetails();
            FacebookLogAppVersionDetails();
        }

        /// <summary>
        /// Public, so callers can also send the scenario after startup. Unity, Facebook and
        /// GameAnalytics receive events, while Firebase gets a user property. Firebase and Facebook
        /// skip the call if they are not ready, and Unity and GameAnalytics send regardless of init
        /// state.
        /// </summary>
        public static void LogUserWorldScenario()
        {
            if (!IsAnalyticsTurnedOn)
                return;
            Debug.Log("Analytics Log World scenario");
            UnityLogUserWorldScenario();
            FirebaseLogUserWorldScenario();
            FacebookLogUserWorldScenario();
            GameAnalyticsLogUserWorldScenario();
        }

        /// <summary>
        /// Same fan-out as LogUserWorldScenario, using the tutorial scenario. Unity files it under
        /// event name Scenario with a TutorialScenario key, while Facebook uses TutorialScenario as
        /// the event name itself.
        /// </summary>
        public static void LogUserTutorialScenario()
        {
            if (!IsAnalyticsTurnedOn) return;

            Debug.Log("Analytics Log Tutorial Scenario");

            FirebaseLogUserTutorialScenario();
            UnityLogUserTutorialScenario();
            FacebookLogUserTutorialScenario();
            GameAnalyticsLogUserTutorialScenario();
        }

        /// <summary>
        /// Neither queued nor deduplicated: each call sends one event per service, named after the
        /// enum member. For example, TutorialLevelStarted for level 2 sends LevelNr "2" to Unity
        /// and Facebook and "L2" to Firebase. GameAnalytics receives nothing.
        /// </summary>
        public static void LogTutorialLevelEvent(TutorialLevelLogType logType, int levelNr)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("Analytics LogTutorial even");

            string keyName = logType.ToString();

            UnityTutorialLevelEvent(keyName, levelNr.ToString());
            FirebaseTutorialLevelEvent(keyName, levelNr.ToString());
            FacebookTutorialLevelEvent(keyName, levelNr.ToString());
        }

        /// <summary>
        /// GameAnalytics gets a progression start on every call. The other three services get
        /// LevelFirstStart only the first time, tracked by LevelManager's started-once flag.
        /// </summary>
        public static void NormalLevelStartedFirstTime(int levelNr)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("Analytics log normal level first started: " + levelNr);

            GameAnalyticsLevelStarted(levelNr.ToString());

            // The flag is set before the events are sent, so a later call skips them even if a
            // service was not ready this time.
            if (Manager<LevelManager>.Instance.GetLevelAlreadyStartedOnce(levelNr.ToString())) return;

            Manager<LevelManager>.Instance.SetLevelAlreadyStartedOnce(levelNr.ToString());

            UnityLevelStartedFirstTime("LevelFirstStart", levelNr.ToString());
            FirebaseLevelStartedFirstTime("LevelFirstStart", levelNr.ToString());
            FacebookLevelStartedFirstTime("LevelFirstStart", levelNr.ToString());
        }

        /// <summary>
        /// GameAnalytics gets a Complete progression with the star count on every call.
        /// LevelManager returns -1 for a level with no recorded completion, and only in that case
        /// are the stars stored and FirstLevelCompleted sent to Unity, Firebase and Facebook.
        /// </summary>
        public static void NormalLevelCompletedFirstTime(int levelNr, bool skipped, int time, int stars)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("Analytics log normal level first comleted: " + levelNr);

            GameAnalyticsLevelCompleted(levelNr.ToString(), stars);

            if (Manager<LevelManager>.Instance.GetLevelAlreadyCompleted(levelNr.ToString()) != -1) return;

            Manager<LevelManager>.Instance.SetLevelAlreadyCompleted(levelNr.ToString(), stars);

            UnityLevelCompleted("FirstLevelCompleted", levelNr.ToString(), skipped, time, stars);
            FirebaseLevelCompleted("FirstLevelCompleted", levelNr.ToString(), skipped, time, stars);
            FacebookLevelCompleted("FirstLevelCompleted", levelNr.ToString(), skipped, time, stars);
        }

        /// <summary>
        /// Sends FinalLevelCompleted to Unity, Firebase and Facebook once per level, guarded by
        /// LevelManager's final-finished flag; GameAnalytics gets nothing. Each helper reads the
        /// hint state from HintManager itself.
        /// </summary>
        public static void NormalLevelFinalLevelCompleted(int levelNr, int amountStarts, int amountCompletes,
                                                          int starsFinal)
        {

            if (!IsAnalyticsTurnedOn)
                return;

            bool hintUsed = Manager<HintManager>.Instance.IsHintAlreadyUsed(levelNr, 0);

            if (Manager<LevelManager>.Instance.GetLevelAlreadyFinalFinished(levelNr.ToString())) return;

            Manager<LevelManager>.Instance.SetLevelAlreadyFinalFinished(levelNr.ToString());

            Debug.Log("Analytics log normal level final started: " + levelNr);

            UnityFinalLevelCompleted(levelNr, amountStarts, amountCompletes, starsFinal);
            FirebaseFinalLevelCompleted(levelNr, amountStarts, amountCompletes, starsFinal);
            FacebookFinalLevelCompleted(levelNr, amountStarts, amountCompletes, starsFinal);
        }

        /// <summary>
        /// A bonusNr of -9999 means "no bonus index", and the key is the bare level: (12, -9999)
        /// gives "12", while (12, 3) gives "12-3". That key drives the once-only check and is also
        /// the LevelNr sent with BonusLevelFirstStart.
        /// </summary>
        public static void BonusLevelStartedFirstTime(int levelNr, int bonusNr)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            string levelName = bonusNr == -9999
                               ? levelNr.ToString()
                               : string.Format("{0}-{1}", levelNr, bonusNr);

            if (Manager<LevelManager>.Instance.GetBonusLevelAlreadyStartedOnce(levelName)) return;

            Manager<LevelManager>.Instance.SetBonusLevelAlreadyStartedOnce(levelName);

            Debug.Log("Analytics log bonus level first started: " + levelName);

            UnityLevelStartedFirstTime("BonusLevelFirstStart", levelName);
            FirebaseLevelStartedFirstTime("BonusLevelFirstStart", levelName);
            FacebookLevelStartedFirstTime("BonusLevelFirstStart", levelName);
        }

        /// <summary>
        /// The once-only key always joins both numbers, so (12, 3) gives "12-3". The events,
        /// however, report LevelNr as the bare level "12" and always pass skipped as false.
        /// </summary>
        public static void BonusLevelCompleted(int levelNr, int bonusNr, int time, int stars)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            string levelName = levelNr + "-" + bonusNr;

            if (Manager<LevelManager>.Instance.GetBonusLevelFirstComplete(levelName)) return;

            Manager<LevelManager>.Instance.SetBonusLevelFirstComplete(levelName);

            Debug.Log("Analytics log bonus level completed: " + levelName);

            UnityLevelCompleted("FirstBonusLevelCompleted", levelNr.ToString(), false, time, stars);
            FirebaseLevelCompleted("FirstBonusLevelCompleted", levelNr.ToString(), false, time, stars);
            FacebookLevelCompleted("FirstBonusLevelCompleted", levelNr.ToString(), false, time, stars);
        }

        /// <summary>
        /// Main entry point for activity events. The level label comes from the active level at
        /// call time, or "Unknown" when no level is active. Once all SDKs are ready the event goes
        /// to every service at once; before that it is appended to the queue and sent when startup
        /// finishes.
        /// </summary>
        public static void LogDefaultActivityEvent(LogType activity, string parameter = null,
                                                   string paramStringValue = null, int paramIntValue = -9999)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("Analytics log activity: " + activity);

            string levelNr = "Unknown";

            Debug.Log("Analytics: LogDefault parameter: " + parameter);
            Debug.Log("Analytics: LogDefault parameterStringValue: " + paramStringValue);

            if (Manager<LevelManager>.Instance.CurrentActiveLevel != null)
                levelNr = Manager<LevelManager>.Instance.CurrentActiveLevel.LevelNameLevelSelection;

            if (AllSDKsFinishedInitialization)
            {
                PushDefaultActivityEventsToServers(activity, levelNr, parameter, paramStringValue, paramIntValue);

                return;
            }

            _logEventData.Add(new LogEventData(activity, levelNr, parameter, paramStringValue, paramIntValue));
        }

        /// <summary>
        /// Sends queued events oldest first. Each entry is removed only after its push returns, so
        /// an exception in a helper stops the loop with that entry still at the head of the queue.
        /// </summary>
        private void ProcessLogDefaultEventsBacklog()
        {
            while (_logEventData.Count > 0)
            {
                Debug.Log("Anylytics process backlog event: " + _logEventData[0].Activity);

                PushDefaultActivityEventsToServers(_logEventData[0].Activity, _logEventData[0].LevelNr,
                                                   _logEventData[0].Parameter,
                                                   _logEventData[0].ParamStringValue, _logEventData[0].ParamIntValue);
                _logEventData.RemoveAt(0);
            }
        }

        /// <summary>
        /// Fans out in a fixed order. Each helper applies its own readiness check, so a service
        /// that is not ready at this point drops the event without notice.
        /// </summary>
        private static void PushDefaultActivityEventsToServers(LogType activity, string levelNr, string parameter = null,
                                                               string paramStringValue = null,
                                                               int paramIntValue = -9999)
        {
            UnityLogDefaultActivityEvent(activity, levelNr, parameter, paramStringValue, paramIntValue);
            FirebaseLogDefaultActivityEvent(activity, levelNr, parameter, paramStringValue, paramIntValue);
            FacebookLogDefaultActivityEvent(activity, levelNr, parameter, paramStringValue, paramIntValue);
            GameAnalyticsLogDefaultActivityEvent(activity, levelNr, parameter, paramStringValue, paramIntValue);
        }

        /// <summary>
        /// Sends only to Unity and Facebook; it is never queued and never reaches Firebase or
        /// GameAnalytics. The string pair and the numeric pair are each added only when both of
        /// their parts are present, and the number travels as a float.
        /// </summary>
        public static void LogDefaultDoubleActivityEvent(LogType activity, string parameter1 = null,
                                                         string paramStringValue1 = null, string parameter2 = null,
                                                         float paramIntValue = -9999)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("Analytics log double activity: " + activity);

            UnityLogDefaultDoubleActivityEvent(activity, parameter1, paramStringValue1, parameter2, paramIntValue);

            FacebookLogDefaultDoubleActivityEvent(activity, parameter1, paramStringValue1, parameter2, paramIntValue);
        }


        /// <summary>
        /// Screen views are dropped, not queued, until every SDK is ready. GameAnalytics gets no
        /// screen event.
        /// </summary>
        public static void LogScreen(ScreenType screen)
        {
            if (!IsAnalyticsTurnedOn || !AllSDKsFinishedInitialization)
                return;

            Debug.Log("Analytics log screen: " + screen);

            UnityLogScreen(screen);
            FirebaseLogScreen(screen);
            FacebookLogScreen(screen);
        }

        /// <summary>
        /// An increase becomes a GameAnalytics source and anything else a sink. Both use
        /// changedValue as the amount and sourceOrSink as the item type; for example, +50 from
        /// Video gives a Source event of 50 with item type Video.
        /// </summary>
        public static void AnalyticsRoCoinsAmountChange(int newAmount, int changedValue, bool isIncreased,
                                                        string sourceOrSink, string item)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log(string.Format("Analytics RoCoins change: Source/Sink: {0}{3} / AMount: {1} / Item: {2}",
                                    sourceOrSink, changedValue, item, isIncreased ? "+" : "-"));

            if (isIncreased)
            {
                GameAnalyticsRoCoinsSource(sourceOrSink, item, changedValue);
            }
            else
            {
                GameAnalyticsRoCoinsSink(sourceOrSink, item, changedValue);
            }
        }


        //////////////////////////////////////// GameAnalytics ////////////////////////////////////////

        private void InitializeGameAnalytics()
        {
            // The currency and item-type lists are set before Initialize. Resource events later in
            // this file use RoCoins as the currency and the source or sink string as the item
            // type, so those values line up with these lists. The init flag is set right after
            // Initialize returns.
            Debug.Log("INIT GAME ANALYTICS");

            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceCurrencies = new List<string>();
            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceCurrencies.Add("RoCoins");

            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceItemTypes = new List<string>();
            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceItemTypes.Add("Game");
            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceItemTypes.Add("LevelSelection");
            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceItemTypes.Add("Sharing");
            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceItemTypes.Add("Video");
            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceItemTypes.Add("Unknown");

            GameAnalyticsSDK.GameAnalytics.SettingsGA.SubmitFpsAverage = true;
            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceCurrenciesFoldOut = true;
            GameAnalyticsSDK.GameAnalytics.SettingsGA.ResourceItemTypesFoldOut = true;

            GameAnalyticsSDK.GameAnalytics.Initialize();

            GameAnalyticsInitFinished = true;
        }

        private static void GameAnalyticsLevelStarted(string levelNr)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("ANALYTICS: GameAnalytics Levelstarted: " + levelNr);

            // The level string is the progression's only tier, so each level number is its own
            // progression id.
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, levelNr);
        }

        private static void GameAnalyticsLevelCompleted(string levelNr, int stars)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("ANALYTICS: GameAnalytics LevelCompleted: " + levelNr);

            // The star count is passed as the progression score.
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, levelNr,
                                                               stars);
        }

        private static void GameAnalyticsRoCoinsSource(string source, string sourceItem, int amount)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("ANALYTICS: GameAnalytics RoCoins Source: " + source);

            // The amount is the changed coin count as given. The arguments follow the SDK order:
            // flow type, currency, amount, item type, item id.
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "RoCoins",
                                                            amount, source, sourceItem);
        }

        private static void GameAnalyticsRoCoinsSink(string goalType, string goalItem, int amount)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("ANALYTICS: GameAnalytics RoCoins Sink: " + goalType);

            // Mirror of the source event for sinks. The goal type fills the item type slot and the
            // goal item fills the item id.
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "RoCoins", amount,
                                                            goalType, goalItem);
        }

        private static void GameAnalyticsLogDefaultActivityEvent(LogType logType, string levelNr,
                                                                 string parameter = null,
                                                                 string paramStringValue = null,
                                                                 int paramIntValue = -9999)
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("Analytics GameAnalytics Log activity: " + logType);

            // The design event id joins the enum name and each present value with colons. For
            // example, InternetDisabled with TimeNoInternetPercentage and 25 gives
            // InternetDisabled:TimeNoInternetPercentage:25, and SkipLevel with no values gives
            // just SkipLevel.
            string eventName = logType.ToString();

            if (parameter != null)
                eventName += ":" + parameter;

            if (paramStringValue != null)
                eventName += ":" + paramStringValue;

            if (paramIntValue != -9999)
                eventName += ":" + paramIntValue;

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(eventName);
        }

        private static void GameAnalyticsLogUserTutorialScenario()
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("Analytics GameAnalytcs scenario");

            // The tutorial and world scenarios both go out under the Scenario prefix, for example
            // Scenario:OUTDATED, so in GameAnalytics the two are told apart only by value.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Scenario:" + GetCurrentTutorialScenarioForReporting);
        }

        private static void GameAnalyticsLogUserWorldScenario()
        {
            if (!IsAnalyticsTurnedOn)
                return;

            Debug.Log("Analytics GameAnalytcs tutorial scenario");

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Scenario:" + GetCurrentScenarioForReporting);
        }

        /// <summary>
        /// Reads the persisted counters that TrackInternetEnabled writes, but reports and resets
        /// them only while online. Offline totals therefore keep adding up across launches until a
        /// check runs with a connection.
        /// </summary>
        void CheckIfInternetDisabled()
        {
            Debug.Log("Start Logging internet enabled or not");

            float secondsSinceAppStart = PlayerPrefs.GetFloat("secondsSinceAppStart");
            float secondsNoInternet = PlayerPrefs.GetFloat("secondsNoInternet");
            Debug.Log(string.Format("since app start {0} en zonder internet {1}", secondsSinceAppStart,
                                    secondsNoInternet));


            if (DeviceInfo.HasInternetConnection)
            {
                // More than 60 offline seconds triggers a report of the offline share. For
                // example, 150 of 600 seconds gives 25 percent.
                if (secondsNoInternet > 60)
                {
                    // The int cast below truncates, so 33.9 percent is logged as 33.
                    float percentage = (secondsNoInternet / secondsSinceAppStart) * 100;

                    Debug.Log("PercentageWithoutInternet: " + (int)percentage);
                    LogDefaultActivityEvent(
                                            LogType.InternetDisabled, "TimeNoInternetPercentage", null,
                                            (int)percentage
                                           );
                }

                PlayerPrefs.SetFloat("secondsSinceAppStart", 0);
                PlayerPrefs.SetFloat("secondsNoInternet", 0);
            }

            // The tracker reloads the counters when it starts, including the zeros just written
            // when online.
            KeepTrackingInternetDisabled = true;

            // Stopping the previous tracker keeps a single coroutine adding to the counters.
            if (internetDisabled != null)
                StopCoroutine(internetDisabled);
            internetDisabled = StartCoroutine(TrackInternetEnabled());
        }

        /// <summary>
        /// Every 5 seconds of scaled game time, it adds 5 to the running total, and adds 5 to the
        /// offline total if no connection is seen at that moment. Both are saved after each tick so
        /// they survive the app closing. Offline time is sampled, so a dropout shorter than one
        /// tick may go uncounted.
        /// </summary>
        IEnumerator TrackInternetEnabled()
        {
            float secondsSinceAppStart = PlayerPrefs.GetFloat("secondsSinceAppStart");
            float secondsNoInternet = PlayerPrefs.GetFloat("secondsNoInternet");

            while (KeepTrackingInternetDisabled)
            {
                yield return new WaitForSeconds(5);

                secondsSinceAppStart += 5;
                if (!DeviceInfo.HasInternetConnection)
                    secondsNoInternet += 5;

                PlayerPrefs.SetFloat("secondsSinceAppStart", secondsSinceAppStart);
                PlayerPrefs.SetFloat("secondsNoInternet", secondsNoInternet);
            }
        }

        //////////////////////////////////////// Firebase ////////////////////////////////////////

        private void InitializeFirebase()
        {
            Debug.Log("Firebase Init in Analytics handler");

            // The continuation only sets flags. ProcessAfterFirebaseInitialisation and the startup
            // wait poll those flags from Unity's update loop.
            Firebase.FirebaseApp.CheckDependenciesAsync().ContinueWith(
                                                                       dependency =>
                                                                       {
                                                                           Debug.Log("Analytics FIREBASE INITIALIZED: " +
                                                                                     dependency.Result);

                                                                           // Set for any result so the activity queue is not
                                                                           // held back forever. Only an Available result
                                                                           // enables the Firebase helpers below.
                                                                           FirebaseInitFinished = true;

                                                                           if (dependency.Result ==
                                                                               DependencyStatus.Available)
                                                                           {
                                                                               IsFirebaseInitialized = true;
                                                                           }
                                                                       }
                                                                      );
        }

        IEnumerator ProcessAfterFirebaseInitialisation()
        {
            while (!IsFirebaseInitialized)
            {
                yield return new WaitForSeconds(.1f);
            }

            // Raising an event that has no subscribers would throw a NullReferenceException, hence
            // the null check.
            if (OnFirebaseInitialized != null)
                OnFirebaseInitialized();
        }

        private static void FirebaseSetUserProperty(string property, string value)
        {
            // Calls are dropped without notice while Firebase is not available. Callers convert
            // values to strings before passing them in.
            if (!IsFirebaseInitialized)
                return;

            Debug.Log(string.Format("Analytics FIREBASE Set property: {0} / {1} ", property, value));
            global::Firebase.Analytics.FirebaseAnalytics.SetUserProperty(property, value);
        }

        private static void FirebaseTutorialLevelEvent(string keyName, string levelNr)
        {
            if (!IsFirebaseInitialized)
                return;

            Debug.Log(string.Format("Analytics FIREBASE Tutorial event: {0} / {1} ", keyName, levelNr));

            // Level numbers get an L prefix (level 3 becomes L3), as in the other Firebase level
            // events. Session number and first-install build are sent as numbers.
            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
                                                                  keyName,
                                                                  new Parameter(
                                                                                "TutorialScenario",
                                                                                GetCurrentTutorialScenarioForReporting),
                                                                  new Parameter(
                                                                                "Scenario", GetCurrentScenarioForReporting),
                                                                  new Parameter("LevelNr", "L" + levelNr),
                                                                  new Parameter("SessionNr", UserDataManager.SessionNr),
                                                                  new Parameter(
                                                                                "BuildVersionFirstInstall",
                                                                                UserDataManager
                                                                                    .BuildVersionAtFirstInstall)
                                                                 );
        }

        private static void FirebaseLevelStartedFirstTime(string keyName, string levelNr)
        {
            if (!IsFirebaseInitialized)
                return;

            Debug.Log(string.Format("Analytics FIREBASE level started firsttime: {0} / {1} ", keyName, levelNr));

            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
                                                                  keyName,
                                                                  new Parameter(
                                                                                "Scenario", GetCurrentScenarioForReporting),
                                                                  new Parameter("LevelNr", "L" + levelNr),
                                                                  new Parameter("SessionNr", UserDataManager.SessionNr),
                                                                  new Parameter(
                                                                                "BuildVersionFirstInstall",
                                                                                UserDataManager
                                                                                    .BuildVersionAtFirstInstall)
                                                                 );
        }

        private static void FirebaseLevelCompleted(string keyName, string levelNr, bool skipped, int time, int stars)
        {
            if (!IsFirebaseInitialized)
                return;


            Debug.Log(string.Format("Analytics FIREBASE level completed: {0} / {1} ", keyName, levelNr));

            // Skipped is sent as 1 or 0. The coin and star totals are read at send time from
            // UserDataManager and StarManager.
            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
                                                                  keyName,
                                                                  new Parameter(
                                                                                "Scenario", GetCurrentScenarioForReporting),
                                                                  new Parameter("LevelNr", "L" + levelNr),
                                                                  new Parameter("SessionNr", UserDataManager.SessionNr),
                                                                  new Parameter(
                                                                                "BuildVersionFirstInstall",
                                                                                UserDataManager
                                                                                    .BuildVersionAtFirstInstall),
                                                                  new Parameter(
                                                                                "Skipped", System.Convert.ToInt32(skipped)),
                                                                  new Parameter("Time", time),
                                                                  new Parameter("Stars", stars),
                                                                  new Parameter("TotalCoins", UserDataManager.RocoinAmount),
                                                                  new Parameter(
                                                                                "TotalStars",
                                                                                Manager<StarManager>.Instance
                                                                                                    .GetAllReceivedStars())
                                                                 );
        }

        private static void FirebaseFinalLevelCompleted(int levelNr, int amountStarts, int amountCompletes,
                                                        int starsFinal)
        {
            if (!IsFirebaseInitialized)
                return;

            Debug.Log(string.Format("Analytics FIREBASE final level completed: {0} / {1} ", levelNr, starsFinal));

            // HintUsed is sent as the string True or False. Both the current build constant and
            // the first-install build are attached.
            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
                                                                  "FinalLevelCompleted",
                                                                  new Parameter(
                                                                                "Scenario", GetCurrentScenarioForReporting),
                                                                  new Parameter("LevelNr", "L" + levelNr),
                                                                  new Parameter("SessionNr", UserDataManager.SessionNr),
                                                                  new Parameter(
                                                                                "LevelStartedAmount", amountStarts),
                                                                  new Parameter("StarsFinal", starsFinal),
                                                                  new Parameter(
                                                                                "HintUsed", Manager<HintManager>.Instance
                                                                                    .IsHintAlreadyUsed(levelNr, 0)
                                                                                    ? "True"
                                                                                    : "False"),
                                                                  new Parameter("TotalCoins", UserDataManager.RocoinAmount),
                                                                  new Parameter(
                                                                                "TotalStars",
                                                                                Manager<StarManager>.Instance
                                                                                                    .GetAllReceivedStars()),
                                                                  new Parameter(
                                                                                "CurrentBuildNumber", AppSettings.CURRENT_BUILD_VERSION),
                                                                  new Parameter(
                                                                                "BuildVersionFirstInstall",
                                                                                UserDataManager.BuildVersionAtFirstInstall),
                                                                  new Parameter("LevelCompletedAmount", amountCompletes)
                                                                 );
        }

        private static void FirebaseLogDefaultActivityEvent(
            LogType logType,
            string levelNr,
            string parameter = null,
            string paramStringValue = null,
            int paramIntValue = -9999)
        {
            if (!IsFirebaseInitialized)
                return;

            Debug.Log(string.Format("Analytics FIREBASE default activity: {0} / {1} ", logType,
                                    levelNr));
            List<Firebase.Analytics.Parameter> parameterList = new List<Firebase.Analytics.Parameter>();

            parameterList.Add(new Firebase.Analytics.Parameter("Scenario", GetCurrentScenarioForReporting));
            parameterList.Add(new Firebase.Analytics.Parameter(
                                                               "BuildVersionFirstInstall",
                                                               UserDataManager.BuildVersionAtFirstInstall)
                             );
            parameterList.Add(new Firebase.Analytics.Parameter("HighestLevelUnlocked",
                                                               UserDataManager.MaximumUnlockedLevel.ToString()));
            parameterList.Add(new Firebase.Analytics.Parameter("SessionNr", UserDataManager.SessionNr));

            parameterList.Add(new Firebase.Analytics.Parameter("LevelNr", levelNr));

            // Five base parameters always come first. The optional parameter then follows these
            // rules: a string value is sent as text, no values at all sends Yes, and an int other
            // than -9999 is sent as a double, so TimeNoInternetPercentage with 25 becomes 25.0.
            if (parameter != null && paramStringValue != null)
                parameterList.Add(new Firebase.Analytics.Parameter(parameter, paramStringValue));

            if (parameter != null && paramStringValue == null && paramIntValue == -9999)
                parameterList.Add(new Firebase.Analytics.Parameter(parameter, "Yes"));

            if (parameter != null && paramIntValue != -9999)
                parameterList.Add(new Firebase.Analytics.Parameter(parameter, (double)paramIntValue));

            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(logType.ToString(), parameterList.ToArray());
        }


        private static void FirebaseLogUserWorldScenario()
        {
            if (!IsFirebaseInitialized)
                return;


            // Firebase records the scenario as a user property, not as an event.
            FirebaseSetUserProperty("Scenario", GetCurrentScenarioForReporting);
        }

        private static  void FirebaseLogUserTutorialScenario()
        {
            if (!IsFirebaseInitialized)
                return;

            FirebaseSetUserProperty("TutorialScenario", GetCurrentTutorialScenarioForReporting);
        }

        private static void FirebaseLogAppVersionDetails()
        {
            if (!IsFirebaseInitialized)
                return;

            Debug.Log(string.Format("Analytics FIREBASE Log app version details"));

            global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
                                                                  "AppVersionDetails",
                                                                  new Parameter(
                                                                                "Scenario", GetCurrentScenarioForReporting),
                                                                  new Parameter(
                                                                                "BuildVersionFirstInstall",
                                                                                UserDataManager
                                                                                    .BuildVersionAtFirstInstall)
                                                                 );
        }

        private static void FirebaseLogScreen(ScreenType screen)
        {
            if (!IsFirebaseInitialized)
                return;

            Debug.Log(string.Format("Analytics FIREBASE Log screen: " + screen));

            // Uses the enum name as the screen name, with the fixed screen class General.
            global::Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen(screen.ToString(), "General");
        }

        /// <summary>
        /// Attached in Awake only while the marker is missing, and the marker is checked again
        /// here. It removes itself after writing the marker, which does not disturb the current
        /// invocation because a C# event invokes a snapshot of its handler list.
        /// </summary>
        void FirebaseSetUserInformation()
        {
            if (!IsFirebaseInitialized)
                return;

            Debug.Log("Analytics Firebase set basic info to filter upon");

            if (!PlayerPrefs.HasKey("InitialFirebasePropertiesSet"))
            {
                string currentScenario = Manager<WorldLevelDefinitionManager>.Instance.CurrentScenario.CurrentScenarioType.ToString();

                FirebaseSetUserProperty("Scenario", GetCurrentScenarioForReporting);
                // Install day and hour come from the clock at the first run where Firebase becomes
                // available.
                FirebaseSetUserProperty("InstallationDay", DateTimeUtil.WeekDayToStringPlayerPrefs(System.DateTime.Now));
                FirebaseSetUserProperty("InstallationHour", DateTimeUtil.HourToStringPlayerPrefs(System.DateTime.Now));
                FirebaseSetUserProperty("Screensize", string.Format("{0}x{1}", Screen.width, Screen.height));
                // The screen diagonal is floored to a whole number, so 6.7 is reported as 6.
                FirebaseSetUserProperty("DeviceSize", Mathf.FloorToInt(DeviceInfo.Diagonal).ToString());

                PlayerPrefs.SetInt("InitialFirebasePropertiesSet", 1);

                OnFirebaseInitialized -= FirebaseSetUserInformation;
            }
        }

        void FirebaseLogEventForRetention()
        {
            if (!IsFirebaseInitialized)
                return;

            Debug.Log(string.Format("Analytics Firebase Log retention"));

            // Days played is the difference between two OLE Automation dates, so fractions count:
            // a launch one and a half days after the first start gives 1.5.
            float todayADate = System.Convert.ToSingle(System.DateTime.Now.ToOADate());

            float daysPlayed;

            // if player has played the game for the first time, save the time
            if (PlayerPrefs.HasKey("FirstStartATime"))
            {
                daysPlayed = todayADate - PlayerPrefs.GetFloat("FirstStartATime");
            }
            else
            {
                PlayerPrefs.SetFloat("FirstStartATime", todayADate);
                daysPlayed = 0;
            }

            // if there hasn't been made a log yet for a certain amount of days, log it.
            float previouslyLoggedNoOfDays = PlayerPrefs.GetFloat("previouslyLoggedNoOfDays");
            // Each threshold fires only once because the last day count is stored. For example, a
            // launch at 3.5 days after a stored 0.8 sends the 1, 2 and 3 day events; a later
            // launch at 8.2 skips those and sends only the 7 day event.
            if (daysPlayed > 1 && previouslyLoggedNoOfDays < 1)
                FirebaseAnalytics.LogEvent("Retention_1_day", "Retention", "1");
            if (daysPlayed > 2 && previouslyLoggedNoOfDays < 2)
                FirebaseAnalytics.LogEvent("Retention_2_days", "Retention", "2");
            if (daysPlayed > 3 && previouslyLoggedNoOfDays < 3)
                FirebaseAnalytics.LogEvent("Retention_3_days", "Retention", "3");
            if (daysPlayed > 7 && previouslyLoggedNoOfDays < 7)
                FirebaseAnalytics.LogEvent("Retention_7_days", "Retention", "7");
            if (daysPlayed > 14 && previouslyLoggedNoOfDays < 14)
                FirebaseAnalytics.LogEvent("Retention_14_days", "Retention", "14");
            if (daysPlayed > 30 && previouslyLoggedNoOfDays < 30)
                FirebaseAnalytics.LogEvent("Retention_30_days", "Retention", "30");
            if (daysPlayed > 60 && previouslyLoggedNoOfDays < 60)
                FirebaseAnalytics.LogEvent("Retention_60_days", "Retention", "60");

            // save for how many days you have logged this retention
            PlayerPrefs.SetFloat("previouslyLoggedNoOfDays", daysPlayed);

            // Removes itself so that a repeated raise of the static event does not log retention
            // again.
            OnFirebaseInitialized -= FirebaseLogEventForRetention;

            Debug.Log("Firebase retention data saved.");
        }

        //////////////////////////////////////// Unity Analytics ////////////////////////////////////////

        private static void UnityLogUserWorldScenario()
        {
            // Unity helpers have no readiness check and always call CustomEvent. The world and
            // tutorial variants share the event name Scenario and differ only in the key they
            // send.
            Debug.Log("Analytics UNITY Log world scenario");

            string eventName = "Scenario";

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            parameterList.Add("Scenario", GetCurrentScenarioForReporting);

            UnityEngine.Analytics.Analytics.CustomEvent(eventName,
                                                        parameterList);
        }

        private static void UnityLogUserTutorialScenario()
        {
            Debug.Log("Analytics UNITY Log tutorial scenario");

            string eventName = "Scenario";

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            parameterList.Add("TutorialScenario", GetCurrentTutorialScenarioForReporting);

            UnityEngine.Analytics.Analytics.CustomEvent(eventName,
                                                        parameterList);
        }

        static void UnityLogAppVersionDetails()
        {
            Debug.Log("Analytics UNITY Log app version details");

            string eventName = "AppVersionDetails";
            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            parameterList.Add("Scenario", GetCurrentScenarioForReporting);
            parameterList.Add("InstallDate", UserDataManager.AppInstallDate);
            // Install hour and day are taken from the current clock, while InstallDate comes from
            // UserDataManager.
            parameterList.Add("InstallHour", DateTimeUtil.HourToStringPlayerPrefs(System.DateTime.Now));
            parameterList.Add("InstallDay", DateTimeUtil.WeekDayToStringPlayerPrefs(System.DateTime.Now));
            parameterList.Add("ScreenDimensions", string.Format("{0}x{1}", Screen.width, Screen.height));
            parameterList.Add("SreenSizeInch", Mathf.FloorToInt(DeviceInfo.Diagonal).ToString());

            UnityEngine.Analytics.Analytics.CustomEvent(eventName,
                                                        parameterList);
        }

        private static void UnityLogScreen(ScreenType screen)
        {
            Debug.Log("Analytics UNITY Log screen: " + screen);

            // Uses Unity's standard screen-visit event with the enum name.
            UnityEngine.Analytics.AnalyticsEvent.ScreenVisit(screen.ToString());
        }

        private static void UnityLogDefaultActivityEvent(
            LogType logType,
            string levelNr,
            string parameter = null,
            string paramStringValue = null,
            int paramIntValue = -9999)
        {
            Debug.Log("Analytics UNITY Log activity: " + logType);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();

            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            parameterList.Add("Scenario", GetCurrentScenarioForReporting);
            parameterList.Add("HighestLevelUnlocked", UserDataManager.MaximumUnlockedLevel.ToString());
            parameterList.Add("SessionNr", UserDataManager.SessionNr);

            parameterList.Add("LevelNr", levelNr);

            // Like the other services, the yes-flag applies only when the string value is null, so
            // an empty string value is sent as given. Dictionary.Add throws on a duplicate key.
            if (parameter != null && paramStringValue != null)
                parameterList.Add(parameter, paramStringValue);

            if (parameter != null && paramStringValue == null && paramIntValue == -9999)
                parameterList.Add(parameter, "Yes");

            // An int other than -9999 is added as an int, not converted to text.
            if (parameter != null && paramIntValue != -9999)
                parameterList.Add(parameter, paramIntValue);

            UnityEngine.Analytics.Analytics.CustomEvent(logType.ToString(), parameterList);
        }

        private static void UnityLogDefaultDoubleActivityEvent(
            LogType activity,
            string parameter1 = null,
            string paramStringValue1 = null,
            string parameter2 = null,
            float paramIntValue = -9999)
        {
            Debug.Log("Analytics Unity Log double activity: " + activity);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();

            // The base here is only first-install build, scenario and session, with no level
            // label. The float value is added as is, so 3.5 stays 3.5.
            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            parameterList.Add("Scenario", GetCurrentScenarioForReporting);
            parameterList.Add("SessionNr", UserDataManager.SessionNr);

            if (parameter1 != null && paramStringValue1 != null)
                parameterList.Add(parameter1, paramStringValue1);

            if (parameter2 != null && paramIntValue != -9999)
                parameterList.Add(parameter2, paramIntValue);

            UnityEngine.Analytics.Analytics.CustomEvent(activity.ToString(), parameterList);
        }

        private static void UnityTutorialLevelEvent(string keyName, string levelNr)
        {
            Debug.Log("Analytics UNITY Log tutorial event: " + keyName);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            // Sends both scenario labels, unlike most events, which carry only the world scenario.
            parameterList.Add("TutorialScenario", GetCurrentTutorialScenarioForReporting);
            parameterList.Add("Scenario", GetCurrentScenarioForReporting);
            parameterList.Add("LevelNr", levelNr);
            parameterList.Add("SessionNr", UserDataManager.SessionNr);

            UnityEngine.Analytics.Analytics.CustomEvent(keyName,
                                                        parameterList);
        }

        private static void UnityLevelStartedFirstTime(string keyName, string levelNr)
        {
            Debug.Log("Analytics UNITY Log started first time: " + levelNr);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            parameterList.Add("Scenario", GetCurrentScenarioForReporting);
            parameterList.Add("LevelNr", levelNr);
            parameterList.Add("SessionNr", UserDataManager.SessionNr);

            UnityEngine.Analytics.Analytics.CustomEvent(keyName,
                                                        parameterList);
        }

        private static void UnityLevelCompleted(string keyName, string levelNr, bool skipped, int time, int stars)
        {
            Debug.Log("Analytics UNITY Log completed level: " + levelNr);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            parameterList.Add("Scenario", GetCurrentScenarioForReporting);
            parameterList.Add("LevelNr", levelNr);
            parameterList.Add("SessionNr", UserDataManager.SessionNr);
            // Unity names the flag Skip, while Firebase and Facebook use Skipped. In all three it
            // is sent as 1 or 0.
            parameterList.Add("Skip", System.Convert.ToInt32(skipped));
            parameterList.Add("Time", time);
            parameterList.Add("Stars", stars);
            parameterList.Add("TotalCoins", UserDataManager.RocoinAmount);
            parameterList.Add("TotalStars", Manager<StarManager>.Instance.GetAllReceivedStars());

            UnityEngine.Analytics.Analytics.CustomEvent(keyName,
                                                        parameterList);
        }

        private static void UnityFinalLevelCompleted(int levelNr, int amountStarts, int amountCompletes, int starsFinal)
        {
            Debug.Log("Analytics UNITY Log final completed level: " + levelNr);

            string eventName = "FinalLevelCompleted";

            Dictionary<string, object> parameterList = new Dictionary<string, object>();

            parameterList.Add("BuildVersionFirstInstall", UserDataManager.BuildVersionAtFirstInstall);
            parameterList.Add("Scenario", GetCurrentScenarioForReporting);
            parameterList.Add("LevelNr", levelNr);
            parameterList.Add("LevelStartedAmount", amountStarts);
            parameterList.Add("LevelCompletedAmount", amountCompletes);
            parameterList.Add("StarsFinal", starsFinal);
            // Unity sends Yes or No here, whereas the Firebase and Facebook versions send True or
            // False. LevelNr is added as an int.
            parameterList.Add("HintUsed", Manager<HintManager>.Instance.IsHintAlreadyUsed(levelNr, 0)
                ? "Yes"
                : "No");
            parameterList.Add("TotalCoins", UserDataManager.RocoinAmount);
            parameterList.Add("TotalStars", Manager<StarManager>.Instance.GetAllReceivedStars());

            UnityEngine.Analytics.Analytics.CustomEvent(eventName,
                                                        parameterList);
        }

        //////////////////////////////////////// Facebook Analytics ////////////////////////////////////////

        private static void FacebookTutorialLevelEvent(string keyName, string levelNr)
        {
            // Facebook helpers drop the event unless FB.IsInitialized is true. They fill
            // dictionaries through the indexer, so a repeated key overwrites instead of throwing,
            // and the first-install build goes as a string.
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log tutorial event: " + keyName);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["TutorialScenario"] = GetCurrentTutorialScenarioForReporting;
            parameterList["Scenario"] = GetCurrentScenarioForReporting;
            parameterList["LevelNr"] = levelNr;
            parameterList["SessionNr"] = UserDataManager.SessionNr;

            Facebook.Unity.FB.LogAppEvent(keyName, null, parameterList);
        }

        private static void FacebookLevelStartedFirstTime(string keyName, string levelNr)
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log started first time level: " + levelNr);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["Scenario"] = GetCurrentScenarioForReporting;
            parameterList["LevelNr"] = levelNr;
            parameterList["SessionNr"] = UserDataManager.SessionNr;

            Facebook.Unity.FB.LogAppEvent(keyName, null, parameterList);
        }

        private static void FacebookLevelCompleted(string keyName, string levelNr, bool skipped, int time, int stars)
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log level completed: " + levelNr);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["Scenario"] = GetCurrentScenarioForReporting;
            parameterList["LevelNr"] = levelNr;
            parameterList["SessionNr"] = UserDataManager.SessionNr;
            parameterList["Skipped"] = System.Convert.ToInt32(skipped);
            parameterList["Time"] = time;
            parameterList["Stars"] = stars;
            parameterList["TotalCoins"] = UserDataManager.RocoinAmount;
            parameterList["TotalStars"] = Manager<StarManager>.Instance.GetAllReceivedStars();

            Facebook.Unity.FB.LogAppEvent(keyName, null, parameterList);

            // The same dictionary, with fb_level added, is sent again under Facebook's standard
            // level-achieved event name, so both events carry every custom field.
            parameterList["fb_level"] = levelNr;

            Facebook.Unity.FB.LogAppEvent("fb_mobile_level_achieved", null, parameterList);
        }

        private static void FacebookFinalLevelCompleted(int levelNr, int amountStarts, int amountCompletes,
                                                        int starsFinal)
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log final level completed: " + levelNr);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["Scenario"] = GetCurrentScenarioForReporting;
            // LevelNr is the plain number as text, without the L prefix that Firebase uses.
            parameterList["LevelNr"] = levelNr.ToString();
            parameterList["SessionNr"] = UserDataManager.SessionNr;
            parameterList["TotalCoins"] = UserDataManager.RocoinAmount;
            parameterList["TotalStars"] = Manager<StarManager>.Instance.GetAllReceivedStars();
            parameterList["LevelTimesStartedAmount"] = amountStarts;
            parameterList["StarsFinal"] = starsFinal;
            parameterList["HintUsed"] = Manager<HintManager>.Instance.IsHintAlreadyUsed(levelNr, 0)
                ? "True"
                : "False";
            parameterList["CurrentBuildNumber"] = AppSettings.CURRENT_BUILD_VERSION;
            parameterList["LevelCompletedAmount"] = amountCompletes;

            Facebook.Unity.FB.LogAppEvent("FinalLevelCompleted", null, parameterList);
        }

        private static void FacebookLogDefaultActivityEvent(
            LogType logType,
            string levelNr,
            string parameter = null,
            string paramStringValue = null,
            int paramIntValue = -9999)
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log activity: " + logType);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();

            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["Scenario"] = GetCurrentScenarioForReporting;
            parameterList["HighestLevelUnlocked"] = UserDataManager.MaximumUnlockedLevel.ToString();
            parameterList["SessionNr"] = UserDataManager.SessionNr;

            parameterList["LevelNr"] = levelNr;

            // Later assignments win: when both a string and an int value are given, the int
            // replaces the string under the same key.
            if (parameter != null && paramStringValue != null)
                parameterList[parameter] = paramStringValue;

            if (parameter != null && paramStringValue == null && paramIntValue == -9999)
                parameterList[parameter] = "Yes";

            if (parameter != null && paramIntValue != -9999)
                parameterList[parameter] = paramIntValue;

            Facebook.Unity.FB.LogAppEvent(logType.ToString(), null, parameterList);
        }

        private static void FacebookLogDefaultDoubleActivityEvent(LogType activity, string parameter1 = null,
                                                                  string paramStringValue1 = null,
                                                                  string parameter2 = null, float paramIntValue = -9999)
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log double activity: " + activity);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();

            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["Scenario"] = GetCurrentScenarioForReporting;
            parameterList["SessionNr"] = UserDataManager.SessionNr;

            if (parameter1 != null && paramStringValue1 != null)
                parameterList[parameter1] = paramStringValue1;

            if (parameter2 != null && paramIntValue != -9999)
                parameterList[parameter2] = paramIntValue;

            Facebook.Unity.FB.LogAppEvent(activity.ToString(), null, parameterList);
        }

        private static void FacebookLogUserWorldScenario()
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log world scenario: " + GetCurrentScenarioForReporting);

            string eventName = "Scenario";
            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["Scenario"] = GetCurrentScenarioForReporting;

            Facebook.Unity.FB.LogAppEvent(eventName, null, parameterList);
        }

        private static void FacebookLogUserTutorialScenario()
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log world scenario: " + GetCurrentTutorialScenarioForReporting);

            // The event name is TutorialScenario, whereas Unity and GameAnalytics file the
            // tutorial scenario under Scenario.
            string eventName = "TutorialScenario";
            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["TutorialScenario"] = GetCurrentTutorialScenarioForReporting;

            Facebook.Unity.FB.LogAppEvent(eventName, null, parameterList);
        }

        private static void FacebookLogAppVersionDetails()
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log app version details ");

            string keyName = "AppVersionDetails";
            Dictionary<string, object> parameterList = new Dictionary<string, object>();
            parameterList["BuildVersionFirstInstall"] = UserDataManager.BuildVersionAtFirstInstall.ToString();
            parameterList["Scenario"] = GetCurrentScenarioForReporting;
            // InstallDate comes from UserDataManager, while hour and day are read from the current
            // clock.
            parameterList["InstallDate"] = UserDataManager.AppInstallDate;
            parameterList["InstallHour"] = DateTimeUtil.HourToStringPlayerPrefs(System.DateTime.Now);
            parameterList["InstallDay"] = DateTimeUtil.WeekDayToStringPlayerPrefs(System.DateTime.Now);
            parameterList["SreenDimensions"] = string.Format("{0}x{1}", Screen.width, Screen.height);
            parameterList["SreenSizeInch"] = Mathf.FloorToInt(DeviceInfo.Diagonal).ToString();

            Facebook.Unity.FB.LogAppEvent(keyName, null, parameterList);
        }

        private static void FacebookLogScreen(ScreenType screen)
        {
            if (!Facebook.Unity.FB.IsInitialized)
                return;

            Debug.Log("Analytics Facebook Log screen" + screen);

            Dictionary<string, object> parameterList = new Dictionary<string, object>();

            // Screens are sent as an ordinary app event named Screen, with the enum name under the
            // Name key.
            parameterList["Name"] = screen.ToString();

            Facebook.Unity.FB.LogAppEvent("Screen", null, parameterList);
        }
    }
}
