/*
 * Queues analytics events in memory and uploads them through AmplitudeWebService, with
 * AmplitudeWebUnsentEventStorer as the disk fallback. Only one upload loop runs at a time. Flush
 * does nothing without an API key, so events logged before Initialize wait in the queue.
 * Initialize then puts the events stored on disk in front of them and starts the loop. Each
 * successful upload pulls any stored events back in, so a later success also retries what failed
 * earlier. Dispose cancels the loop and writes what is still queued to disk, where the next
 * instance finds it in Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace TalreLin.Analytics.AmplitudeWeb
{
    // Uploads each event as it comes; what fails for want of a network or a working server is kept and sent with the next upload.
    public class AmplitudeWebAnalytics : IAnalytics, IDisposable
    {
        private const string deviceIdKey = "AmplitudeWeb.DeviceId";

        private readonly AmplitudeWebService service;
        private readonly AmplitudeWebUnsentEventStorer unsentEventStorer;
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private readonly List<AmplitudeWebService.Event> pending = new List<AmplitudeWebService.Event>();
        private readonly Dictionary<string, object> userProperties = new Dictionary<string, object>();
        private readonly string deviceId;
        /// <summary>
        /// Fixed at construction in Unix milliseconds, so one instance is one session.
        /// </summary>
        private readonly long sessionId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private string apiKey;
        private string userId;
        private bool sending;

        public AmplitudeWebAnalytics(AmplitudeWebService service, AmplitudeWebUnsentEventStorer unsentEventStorer)
        {
            this.service = service;
            this.unsentEventStorer = unsentEventStorer;

            // A new GUID is made only on the first run; after that the same id is read back, so
            // every event from this install carries one device id.
            if (!PlayerPrefs.HasKey(deviceIdKey))
                PlayerPrefs.SetString(deviceIdKey, Guid.NewGuid().ToString());

            deviceId = PlayerPrefs.GetString(deviceIdKey);
        }

        public void Initialize(string apiKey, string applicationName)
        {
            this.apiKey = apiKey;
            userProperties["application_name"] = applicationName;
            pending.InsertRange(0, unsentEventStorer.TakeAll());
            Flush().Forget();
        }

        public void LogEvent(string eventName, Dictionary<string, object> properties = null)
        {
            // The user id and a copy of the user properties are taken now, so later SetUserID or
            // SetUserProperty calls only affect events logged after them.
            pending.Add(new AmplitudeWebService.Event
            {
                eventType = eventName,
                userId = userId,
                deviceId = deviceId,
                time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                sessionId = sessionId,
                insertId = Guid.NewGuid().ToString(),
                appVersion = Application.version,
                platform = Application.platform.ToString(),
                eventProperties = properties == null ? null : new Dictionary<string, object>(properties),
                userProperties = new Dictionary<string, object>(userProperties)
            });

            Flush().Forget();
        }

        public void SetUserID(string userId)
        {
            this.userId = userId;
        }

        public void SetUserProperty(string name, object value)
        {
            userProperties[name] = value;
        }

        public void Dispose()
        {
            cancellationTokenSource.Cancel();

            if (pending.Count > 0)
                unsentEventStorer.Store(pending);

            pending.Clear();
        }

        private async UniTaskVoid Flush()
        {
            // A running loop picks up new events itself, so a second call just returns; without an
            // API key events stay queued until Initialize.
            if (sending || apiKey == null)
                return;

            sending = true;

            try
            {
                while (pending.Count > 0 && !cancellationTokenSource.IsCancellationRequested)
                {
                    // The queue is emptied before the await, so events logged during the upload
                    // collect in pending and go out in the next pass.
                    var batch = pending.ToList();
                    pending.Clear();

                    try
                    {
                        await service.Send(apiKey, batch, cancellationTokenSource.Token);
                        pending.InsertRange(0, unsentEventStorer.TakeAll());
                    }
                    catch (Exception exception) when (IsTransient(exception))
                    {
                        // Puts the failed batch and anything logged meanwhile on disk, then stops;
                        // they come back after the next successful upload.
                        unsentEventStorer.Store(batch.Concat(pending));
                        pending.Clear();
                        Debug.LogWarning($"Analytics events kept for later: {exception.Message}");
                        return;
                    }
                    catch (UnityWebRequestException exception)
                    {
                        // Other HTTP errors drop the batch, and the loop moves on to the rest.
                        Debug.LogError($"Analytics events refused: {exception.Message}");
                    }
                }
            }
            finally
            {
                sending = false;
            }
        }

        private static bool IsTransient(Exception exception)
        {
            // Cancellation counts as transient, so a Dispose during an upload saves the batch
            // instead of losing it.
            if (exception is OperationCanceledException)
                return true;

            return exception is UnityWebRequestException webException
                   && (webException.Result == UnityWebRequest.Result.ConnectionError
                       || webException.ResponseCode == 429
                       || webException.ResponseCode >= 500);
        }
    }
}
