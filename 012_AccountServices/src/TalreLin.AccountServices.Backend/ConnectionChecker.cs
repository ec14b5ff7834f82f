/*
 * Pings the configured endpoint with a GET bounded by timeoutSeconds. It answers true when the
 * request completes and false, after logging, when the request fails.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace TalreLin.AccountServices.Backend
{
    /// <summary>
    /// Whether the backend answers its ping endpoint.
    /// </summary>
    public class ConnectionChecker : IConnectionChecker
    {
        [Serializable]
        public class Settings
        {
            public string endpoint;
            public int timeoutSeconds = 5;
        }

        private readonly Settings settings;

        public ConnectionChecker(Settings settings)
        {
            this.settings = settings;
        }

        public string Endpoint => settings.endpoint;

        public async UniTask<bool> Ping(CancellationToken cancellationToken)
        {
            using var request = UnityWebRequest.Get(settings.endpoint);
            // UnityWebRequest.timeout is in seconds, and zero means no timeout.
            request.timeout = settings.timeoutSeconds;
            try
            {
                await request.SendWebRequest().WithCancellation(cancellationToken);
                return true;
            }
            catch (UnityWebRequestException e)
            {
                Debug.Log($"Ping {settings.endpoint} failed: {e.Error}");
                return false;
            }
        }
    }
}
