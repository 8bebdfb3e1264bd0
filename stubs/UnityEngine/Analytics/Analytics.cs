// Stand-in for UnityEngine.Analytics (Unity's analytics service): events are printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Only logs; Unity sends the event and returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Unity Analytics] " + customEventName + " {" + data + "}");
        }
    }

    public static class AnalyticsEvent
    {
        public static void ScreenVisit(string screenName) => Debug.Log("[Unity Analytics] screen_visit {screen_name=" + screenName + "}");
    }
}
