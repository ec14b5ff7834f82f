/*
 * Fetches release records over HTTP GET. Each public method escapes its path segments, joins them
 * with slashes under the configured base URL, and decodes the body as one record or, through
 * JsonArrayUtility, as an array. Get turns an HTTP error status into a BackendException that
 * carries that status, and any other request failure into a BackendNetworkException.
 */
using System.Net;
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using VALROVIA.Backend;
using Zenject;

namespace TalreLin.AccountServices.AppVersion.Releases
{
    /// <summary>
    /// The releases the release service at <see cref="AppReleaseServiceSettings.url"/> lists.
    /// </summary>
    public class AppReleaseService : IAppReleaseService
    {
        [Inject] private AppReleaseServiceSettings settings;

        public UniTask<AppReleaseInfo[]> GetReleases(string bundleId)
        {
            return GetArray(Escape(bundleId));
        }

        public UniTask<AppReleaseInfo[]> GetReleases(string bundleId, string platform)
        {
            return GetArray(Escape(bundleId) + "/" + Escape(platform));
        }

        public async UniTask<AppReleaseInfo> GetRelease(string bundleId, string platform, string version)
        {
            return JsonUtility.FromJson<AppReleaseInfo>(await Get(Escape(bundleId) + "/" + Escape(platform) + "/" + Escape(version)));
        }

        private async UniTask<AppReleaseInfo[]> GetArray(string path)
        {
            return JsonArrayUtility.JsonArrayUtility.FromJsonArray<AppReleaseInfo>(await Get(path));
        }

        private async UniTask<string> Get(string path)
        {
            // TrimEnd avoids a double slash: a url ending in "/releases/" with the path "app/ios"
            // gives one ending in "/releases/app/ios".
            using var request = UnityWebRequest.Get(settings.url.TrimEnd('/') + "/" + path);
            try
            {
                await request.SendWebRequest();
            }
            catch (UnityWebRequestException e) when (e.Result == UnityWebRequest.Result.ProtocolError)
            {
                throw new BackendException((HttpStatusCode)e.ResponseCode, $"GET {request.url}: {e.Error}");
            }
            catch (UnityWebRequestException e)
            {
                throw new BackendNetworkException($"GET {request.url}: {e.Error}", e);
            }
            return request.downloadHandler.text;
        }

        /// <summary>
        /// Escaping each segment keeps a "/" or "?" inside a value from changing the path; a null
        /// segment makes Uri.EscapeDataString throw.
        /// </summary>
        private static string Escape(string segment) => Uri.EscapeDataString(segment);
    }
}
