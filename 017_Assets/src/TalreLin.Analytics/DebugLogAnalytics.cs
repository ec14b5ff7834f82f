/*
 * Implements IAnalytics by writing each call to the Unity console with an [Analytics] prefix, and
 * sends nothing anywhere.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.Analytics
{
    public class DebugLogAnalytics : IAnalytics
    {
        public void Initialize(string apiKey, string applicationName)
        {
            // The API key is not logged.
            Debug.Log($"[Analytics] Initialize {applicationName}");
        }

        public void LogEvent(string eventName, Dictionary<string, object> properties = null)
        {
            // An empty dictionary prints the same as null, with no braces.
            if (properties == null || properties.Count == 0)
                Debug.Log($"[Analytics] LogEvent {eventName}");
            else
                Debug.Log($"[Analytics] LogEvent {eventName} {{{string.Join(", ", properties.Select(p => $"{p.Key}: {p.Value}"))}}}");
        }

        public void SetUserID(string userId)
        {
            Debug.Log($"[Analytics] SetUserID {userId}");
        }

        public void SetUserProperty(string name, object value)
        {
            Debug.Log($"[Analytics] SetUserProperty {name}: {value}");
        }
    }
}
