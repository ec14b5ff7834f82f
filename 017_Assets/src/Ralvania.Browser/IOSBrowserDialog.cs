using UnityEngine;

namespace Ralvania.Browser
{
    // An in-app Safari view on iOS; elsewhere the default browser, which cannot be dismissed.
    public class IOSBrowserDialog : IBrowserDialog
    {
        private readonly IBrowser browser = Application.platform == RuntimePlatform.IPhonePlayer
            ? new SFSafariViewBrowser()
            : (IBrowser)new DefaultBrowser();

        public void OpenURL(string url)
        {
            browser.OpenURL(url, autoClose: false, fullscreen: true);
        }

        public void Dismiss()
        {
            browser.Dismiss();
        }
    }
}
