// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are recorded here instead of
// being sent to the analytics service.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events =
            new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            lock (Events)
            {
                Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            }
            return AnalyticsResult.Ok;
        }
    }
}
