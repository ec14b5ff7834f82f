/*
 * Serializes a batch of events with the API key into one JSON body and posts it to the configured
 * URL. The event fields map to Amplitude's snake_case names. A null user id, event properties or
 * user properties is left out of the JSON rather than sent as null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace TalreLin.Analytics.AmplitudeWeb
{
    // Uploads events to Amplitude's HTTP API (v2): a failed upload throws UnityWebRequestException.
    public class AmplitudeWebService
    {
        [Serializable]
        public class Settings
        {
            public string url = "https://api2.amplitude.com/2/httpapi";
            /// <summary>
            /// In seconds, as UnityWebRequest.timeout takes it; 0 would mean no timeout.
            /// </summary>
            public int timeout = 10;
        }

        public class Event
        {
            [JsonProperty("event_type")] public string eventType;
            [JsonProperty("user_id", NullValueHandling = NullValueHandling.Ignore)] public string userId;
            [JsonProperty("device_id")] public string deviceId;
            [JsonProperty("time")] public long time;
            [JsonProperty("session_id")] public long sessionId;
            [JsonProperty("insert_id")] public string insertId;
            [JsonProperty("app_version")] public string appVersion;
            [JsonProperty("platform")] public string platform;
            [JsonProperty("event_properties", NullValueHandling = NullValueHandling.Ignore)] public Dictionary<string, object> eventProperties;
            [JsonProperty("user_properties", NullValueHandling = NullValueHandling.Ignore)] public Dictionary<string, object> userProperties;
        }

        private class Upload
        {
            [JsonProperty("api_key")] public string apiKey;
            [JsonProperty("events")] public IReadOnlyList<Event> events;
        }

        private readonly Settings settings;

        public AmplitudeWebService(Settings settings = null)
        {
            // A null settings object falls back to the default URL and a 10 second timeout.
            this.settings = settings ?? new Settings();
        }

        public async UniTask Send(string apiKey, IReadOnlyList<Event> events, CancellationToken cancellationToken = default)
        {
            var body = JsonConvert.SerializeObject(new Upload { apiKey = apiKey, events = events });
            var uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)) { contentType = "application/json" };

            using (var request = new UnityWebRequest(settings.url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), uploadHandler))
            {
                request.SetRequestHeader("Accept", "*/*");
                request.timeout = settings.timeout;

                // The request is disposed on leaving the using block, whether the await completes,
                // throws on a failed upload, or throws OperationCanceledException when the token
                // is cancelled.
                await request.SendWebRequest().WithCancellation(cancellationToken);
            }
        }
    }
}
