/*
 * Adapts IBrowser to the static SFSafariView class, passing each call and its arguments straight
 * through and keeping no state.
 */
using UnityEngine;

namespace Ralvania.Browser
{
    /// <summary>
    /// iOS browser implementation using safari view controller.
    /// </summary>
    public class SFSafariViewBrowser : IBrowser
    {
        /// <summary>
        /// No defaults here, so calls made through IBrowser still get the interface's false
        /// defaults.
        /// </summary>
        public void OpenURL(string url, bool autoClose, bool fullscreen)
        {
            SFSafariView.LaunchUrl(url, autoClose, fullscreen);

        }

        public void Dismiss()
        {
            SFSafariView.Dismiss();
        }

        public void ClearBrowsingData()
        {
            SFSafariView.ClearBrowsingData();
        }
    }
}
