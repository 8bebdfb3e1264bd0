// Stands in for the GameAnalytics SDK: checks events as the SDK does and prints them to stdout.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Imitates GameAnalytics by printing each event to the console. An event is dropped with a
    /// message when Initialize has not run since the last player-loop reset, or when its check
    /// fails.
    /// </summary>
    public enum GAProgressionStatus
    {
        Start,
        Complete
    }

    public enum GAResourceFlowType
    {
        Source,
        Sink
    }

    public static class GameAnalytics
    {
        private static bool _initialized;

        static GameAnalytics()
        {
            UnityEngine.Host.PlayerLoop.Resetting += () =>
            {
                _initialized = false;
                SettingsGA = new Setup.Settings();
            };
        }

        public static Setup.Settings SettingsGA { get; private set; } = new Setup.Settings();

        public static void Initialize()
        {
            _initialized = true;
            Console.WriteLine("[GameAnalytics] initialized");
        }

        public static void NewDesignEvent(string eventName)
        {
            Send("design " + eventName, !string.IsNullOrEmpty(eventName));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Send("progression " + progressionStatus + " " + progression01, !string.IsNullOrEmpty(progression01));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Send("progression " + progressionStatus + " " + progression01 + " score=" + score, !string.IsNullOrEmpty(progression01));
        }

        // The currency and item type must be among those set in SettingsGA before Initialize.
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            bool valid = amount > 0 &&
                         SettingsGA.ResourceCurrencies.Contains(currency) && SettingsGA.ResourceItemTypes.Contains(itemType) &&
                         !string.IsNullOrEmpty(itemId);
            Send("resource " + flowType + " " + currency + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + itemType + " " + itemId, valid);
        }

        private static void Send(string gaEvent, bool valid)
        {
            if (!_initialized)
            {
                Console.WriteLine("[GameAnalytics] not initialized, dropped: " + gaEvent);
            }
            else if (!valid)
            {
                Console.WriteLine("[GameAnalytics] invalid event, dropped: " + gaEvent);
            }
            else
            {
                Console.WriteLine("[GameAnalytics] " + gaEvent);
            }
        }
    }
}

namespace GameAnalyticsSDK.Setup
{
    public class Settings
    {
        public List<string> ResourceCurrencies = new List<string>();
        public List<string> ResourceItemTypes = new List<string>();
        public bool SubmitFpsAverage;
        public bool ResourceCurrenciesFoldOut;
        public bool ResourceItemTypesFoldOut;
    }
}
