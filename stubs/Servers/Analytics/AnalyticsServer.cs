// Stand-in for Amplitude's HTTP API v2 (POST /2/httpapi) on 127.0.0.1: it takes the events of the API keys it knows,
// keeps them in memory for a test to read, and refuses a request with an unknown key, no events or an event it cannot take.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace Servers.Analytics
{
    public sealed class AnalyticsServer : LoopbackServer
    {
        public record Event(string ApiKey, string EventType, string UserId, string DeviceId, string InsertId, JsonElement Json);

        readonly HashSet<string> apiKeys;
        readonly List<Event> events = new();
        readonly object gate = new();

        /// <summary>Serves Amplitude's upload endpoint on http://127.0.0.1:port/2/httpapi for the given API keys.</summary>
        public AnalyticsServer(int port, params string[] apiKeys)
            : base(port)
        {
            this.apiKeys = new HashSet<string>(apiKeys);
            Listen();
        }

        public string UploadUrl => Url + "2/httpapi";

        /// <summary>The events taken so far, in the order they came; an event sent again with the same insert_id is kept once.</summary>
        public IReadOnlyList<Event> Events
        {
            get { lock (gate) return events.ToList(); }
        }

        protected override object Answer(HttpListenerRequest request, HttpListenerResponse response) =>
            request.HttpMethod == "POST" && request.Url.AbsolutePath == "/2/httpapi"
                ? Upload(new StreamReader(request.InputStream).ReadToEnd(), response)
                : Refuse(response, 404, "Not found");

        object Upload(string text, HttpListenerResponse response)
        {
            JsonElement root;
            try { root = JsonDocument.Parse(text).RootElement.Clone(); }
            catch (JsonException) { return Refuse(response, 400, "Invalid JSON request body"); }

            string apiKey = root.TryGetProperty("api_key", out JsonElement key) && key.ValueKind == JsonValueKind.String ? key.GetString() : null;
            if (apiKey == null) return Refuse(response, 400, "Request missing required field", new { missing_field = "api_key" });
            if (!apiKeys.Contains(apiKey)) return Refuse(response, 400, "Invalid API key: " + apiKey);
            if (!root.TryGetProperty("events", out JsonElement list) || list.ValueKind != JsonValueKind.Array || list.GetArrayLength() == 0)
                return Refuse(response, 400, "Request missing required field", new { missing_field = "events" });

            var received = new List<Event>();
            int index = 0;
            foreach (JsonElement item in list.EnumerateArray())
            {
                string eventType = Text(item, "event_type"), userId = Text(item, "user_id"), deviceId = Text(item, "device_id");
                // Amplitude's rules: an event type, and a user id or device id of 5 characters or more.
                if (string.IsNullOrEmpty(eventType) || (Short(userId) && Short(deviceId)))
                    return Refuse(response, 400, "Invalid event", new { events_with_invalid_fields = new { index } });
                received.Add(new Event(apiKey, eventType, userId, deviceId, Text(item, "insert_id"), item.Clone()));
                index++;
            }

            lock (gate)
            {
                foreach (Event e in received)
                {
                    if (e.InsertId == null || !events.Any(kept => kept.ApiKey == e.ApiKey && kept.InsertId == e.InsertId))
                        events.Add(e);
                }
            }

            return new
            {
                code = 200,
                events_ingested = received.Count,
                payload_size_bytes = text.Length,
                server_upload_time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
        }

        static string Text(JsonElement item, string name) =>
            item.ValueKind == JsonValueKind.Object && item.TryGetProperty(name, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

        static bool Short(string id) => id == null || id.Length < 5;

        static object Refuse(HttpListenerResponse response, int status, string error, object details = null)
        {
            response.StatusCode = status;
            if (details == null) return new { code = status, error };
            var body = JsonSerializer.SerializeToElement(details).EnumerateObject().ToDictionary(p => p.Name, p => (object)p.Value);
            body["code"] = status;
            body["error"] = error;
            return body;
        }
    }
}
