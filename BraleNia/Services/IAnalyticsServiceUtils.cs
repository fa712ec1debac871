/*
 * Extension that packs key/value tuples into a payload dictionary before logging an analytics
 * event.
 */
using System.Collections.Generic;

namespace Services
{
    public static class IAnalyticsServiceUtils
    {
        public static void Track(this IAnalyticsService self, string eventName, params (string Key, string Value)[] payload)
        {
            Dictionary<string, string> data = null;
            // With no tuples, LogEvent receives null rather than an empty dictionary; when a key
            // repeats, its last value is kept.
            if (payload.Length > 0)
            {
                data = new Dictionary<string, string>();
                foreach (var (key, value) in payload) data[key] = value;
            }
            self.LogEvent(eventName, data);
        }
    }
}
