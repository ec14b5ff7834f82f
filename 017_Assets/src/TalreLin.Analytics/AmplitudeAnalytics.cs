using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Analytics
{
    // Amplitude through its native SDK, which exists on iOS and Android only; elsewhere the calls are logged, as the SDK does.
    public class AmplitudeAnalytics : IAnalytics
    {
#if UNITY_IOS || UNITY_ANDROID
        private Amplitude amplitude;

        public void Initialize(string apiKey, string applicationName)
        {
            amplitude = Amplitude.getInstance();
            amplitude.init(apiKey);
        }

        public void LogEvent(string eventName, Dictionary<string, object> properties = null)
        {
            if (properties == null)
                amplitude.logEvent(eventName);
            else
                amplitude.logEvent(eventName, properties);
        }

        public void SetUserID(string userId)
        {
            amplitude.setUserId(userId);
        }

        public void SetUserProperty(string name, object value)
        {
            amplitude.setUserProperties(new Dictionary<string, object> { { name, value } });
        }
#else
        public void Initialize(string apiKey, string applicationName)
        {
            Debug.Log($"[Amplitude] no native SDK on {Application.platform}: events of {applicationName} are not sent");
        }

        public void LogEvent(string eventName, Dictionary<string, object> properties = null)
        {
            Debug.Log($"[Amplitude] logEvent {eventName}");
        }

        public void SetUserID(string userId)
        {
            Debug.Log($"[Amplitude] setUserId {userId}");
        }

        public void SetUserProperty(string name, object value)
        {
            Debug.Log($"[Amplitude] setUserProperty {name}: {value}");
        }
#endif
    }
}
