/*
 * Holds the running app's version and the backend's minimal version as reactive properties, so
 * views can observe either one. RefreshMinimalVersionAsync builds a GET from the backend host, the
 * escaped app identifier and the platform, then stores the version in the reply. IsOutdated
 * compares the two as System.Version values.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Backend;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;

namespace TalreLin.AccountServices.AppVersion
{
    /// <summary>
    /// Compares the app's version with the minimal version the backend still serves.
    /// </summary>
    public class AppVersionManager
    {
        [Serializable]
        private class MinimalVersionResponse
        {
            public string version;
        }

        private readonly BackendSettings backendSettings;
        private readonly ReactiveProperty<string> minimalVersion = new ReactiveProperty<string>();

        public AppVersionManager(BackendSettings backendSettings)
        {
            this.backendSettings = backendSettings;
            CurrentVersion = new ReactiveProperty<string>(Application.version);
        }

        public IReadOnlyReactiveProperty<string> CurrentVersion { get; }

        /// <summary>Null until the backend named one.</summary>
        public IReadOnlyReactiveProperty<string> MinimalVersion => minimalVersion;

        /// <summary>
        /// A value that can't be parsed, a null minimal version included, makes this false. "1.2"
        /// against "1.10" is outdated because Version compares numbers, while "1.2-beta" never
        /// counts as outdated.
        /// </summary>
        public bool IsOutdated =>
            Version.TryParse(CurrentVersion.Value, out var current) &&
            Version.TryParse(MinimalVersion.Value, out var minimal) &&
            current < minimal;

        /// <summary>Asks the backend; offline, the last known minimal version stays.</summary>
        public async UniTask RefreshMinimalVersionAsync(CancellationToken cancellationToken = default)
        {
            string url = $"{backendSettings.host.TrimEnd('/')}/apps/{Uri.EscapeDataString(Application.identifier)}/minimal-version?platform={Application.platform}";
            using var request = UnityWebRequest.Get(url);
            try
            {
                await request.SendWebRequest().WithCancellation(cancellationToken);
                minimalVersion.Value = JsonUtility.FromJson<MinimalVersionResponse>(request.downloadHandler.text).version;
            }
            catch (UnityWebRequestException e) when (e.ResponseCode == 404)
            {
                // A 404 means the backend names no minimal version, so an earlier one is cleared
                // and the app counts as current.
                minimalVersion.Value = null;
            }
            catch (UnityWebRequestException e)
            {
                // Other request failures only log a warning. Cancellation is not a
                // UnityWebRequestException, so it reaches the caller.
                Debug.LogWarning($"{nameof(AppVersionManager)}: the minimal version is unknown: {e.Error}");
            }
        }
    }
}
