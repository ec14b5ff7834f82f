/*
 * Checks that the platform browser hands a URL to Application.OpenURL, and that the Android
 * browser sends a fullscreen open and its dismissal to the embedded web view plug-in while a
 * non-fullscreen open goes to OpenURL.
 */
using System.Linq;
using Ralvania.Browser;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class P11_BrowserTests
    {
        [Fact]
        public void P11_Browser_OpensUrlInDefaultOrAndroidBrowser()
        {
            Play.Scene(() => { });
            BrowserUtils.PlatformBrowser.OpenURL("http://127.0.0.1:5000/classes");
            Assert.Equal(new[] { "http://127.0.0.1:5000/classes" }, Application.OpenedUrls);

            // Android: fullscreen goes to the embedded web view plug-in, otherwise to the OS browser.
            var android = new AndroidBrowser();
            android.OpenURL("http://127.0.0.1:5000/login", true, true);
            android.Dismiss();
            android.OpenURL("http://127.0.0.1:5000/terms", false, false);
            android.ClearBrowsingData();
            const string plugin = "valrovia.backend.browser.AndroidEmbeddedBrowser.getInstance().";
            // Only calls starting with the plug-in prefix are compared, so the non-fullscreen open
            // and the data clearing add nothing here.
            Assert.Equal(new[] { plugin + "showWebView(http://127.0.0.1:5000/login, True)", plugin + "closeWebView()" }, AndroidJavaObject.Calls.Where(c => c.StartsWith(plugin)));
            // Index 1 because the platform browser's open above is entry 0.
            Assert.Equal("http://127.0.0.1:5000/terms", Application.OpenedUrls[1]);
        }
    }
}
