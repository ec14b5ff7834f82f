/*
 * Analytics contract: setup with a key and app name, events with optional properties, and a user
 * id and user properties.
 */
using System.Collections.Generic;

namespace TalreLin.Analytics
{
    public interface IAnalytics
    {
        void Initialize(string apiKey, string applicationName);

        void LogEvent(string eventName, Dictionary<string, object> properties = null);

        void SetUserID(string userId);

        void SetUserProperty(string name, object value);
    }
}
