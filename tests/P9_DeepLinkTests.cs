/*
 * Tests how DeepLinkManager hands links to its listeners. A launch URL opened before the manager
 * exists reaches OnLaunchWithDeepLink through HandleLaunchUrl. Links opened later, or passed to
 * the static manualDeepLinkActivation, reach OnDeepLinkActivated of each added listener in arrival
 * order. Dispose marks the listeners disposed and stops further delivery. Listener records every
 * URL it receives and whether it was disposed.
 */
using System.Collections.Generic;
using com.ralvania.deeplink;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class P9_DeepLinkTests
    {
        class Listener : IDeepLinkListener
        {
            public readonly List<string> Launched = new(), Activated = new();
            public bool Disposed;

            public UniTask OnLaunchWithDeepLink(string url)
            {
                Launched.Add(url);
                return UniTask.CompletedTask;
            }

            public UniTask OnDeepLinkActivated(string url)
            {
                Activated.Add(url);
                return UniTask.CompletedTask;
            }

            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void P9_DeepLink_HandsLaunchAndRunningLinksToEveryListener()
        {
            Play.Scene(() => { });
            Host.OpenDeepLink("tellarel://enroll?code=7");
            var manager = new DeepLinkManager();
            Listener a = new(), b = new();
            manager.AddListener(a);
            manager.AddListener(b);
            // Listener returns a completed task, so the launch URL is checked right after the
            // un-awaited call.
            manager.HandleLaunchUrl().Forget();
            Assert.Equal(new[] { "tellarel://enroll?code=7" }, b.Launched);

            Host.OpenDeepLink("tellarel://launch?app=2");
            DeepLinkManager.manualDeepLinkActivation("tellarel://launch?app=3");
            Assert.Equal(new[] { "tellarel://launch?app=2", "tellarel://launch?app=3" }, a.Activated);
            Assert.Equal(a.Activated, b.Activated);

            manager.Dispose();
            Host.OpenDeepLink("tellarel://launch?app=4");
            Assert.True(a.Disposed && b.Disposed);
            // The link opened after Dispose (app=4) must not arrive, so the count stays at 2.
            Assert.Equal(2, a.Activated.Count);

            // A launch without a link reaches no listener.
            Play.Scene(() => { });
            var c = new Listener();
            manager = new DeepLinkManager();
            manager.AddListener(c);
            manager.HandleLaunchUrl().Forget();
            Assert.Empty(c.Launched);
            manager.Dispose();
        }
    }
}
