/*
 * Listener contract: one callback for the launch URL, one for later activations.
 */
using System;
using Cysharp.Threading.Tasks;

namespace com.ralvania.deeplink {
    public interface IDeepLinkListener : IDisposable {
        UniTask OnLaunchWithDeepLink(string url);
        UniTask OnDeepLinkActivated(string url);
    }
}
