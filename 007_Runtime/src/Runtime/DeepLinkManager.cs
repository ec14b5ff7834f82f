/*
 * Fans deep link URLs out to registered listeners: the launch URL on demand through
 * HandleLaunchUrl, and later URLs from Unity's deepLinkActivated event or the static
 * manualDeepLinkActivation delegate. The constructor subscribes to both sources; Dispose
 * unsubscribes, disposes every listener and nulls the list, so no member may be called afterwards.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace com.ralvania.deeplink {
    public class DeepLinkManager : IDisposable {
        public const          string         DeepLinkKey               = "Deeplink";
        /// <summary>
        /// Static, so invoking it reaches every undisposed manager instance.
        /// </summary>
        public static         Action<string> manualDeepLinkActivation;
        private               List<IDeepLinkListener> deepLinkListeners = null;
        
        public DeepLinkManager() {
            deepLinkListeners = new List<IDeepLinkListener>();
            Application.deepLinkActivated += OnDeepLinkActivated;
            manualDeepLinkActivation      += OnDeepLinkActivated;
        }

        public async UniTask HandleLaunchUrl() {
            var url = Application.absoluteURL;
            if (!string.IsNullOrEmpty(url)) {
                // Starts all listeners together and waits until every one finishes.
                await UniTask.WhenAll(deepLinkListeners.Select(x => x.OnLaunchWithDeepLink(url)));
            }
        }

        private void OnDeepLinkActivated(string url) {
            // Listeners start in registration order; their returned UniTasks are not awaited.
            deepLinkListeners.ForEach(x => x.OnDeepLinkActivated(url));
        }
        
        public void AddListener(IDeepLinkListener listener) {
            deepLinkListeners.Add(listener);
        }

        public void Dispose() {
            Application.deepLinkActivated -= OnDeepLinkActivated;
            manualDeepLinkActivation      -= OnDeepLinkActivated;
            
            foreach (var deepLink in deepLinkListeners) {
                deepLink.Dispose();
            }
            
            deepLinkListeners.Clear();
            deepLinkListeners = null;
        }
    }
}
