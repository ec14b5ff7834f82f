using UnityEngine;

namespace Ralvania.Browser
{
    /// <summary>
    /// A minimal web browser implementation that uses Unity's own
    /// Application.OpenURL to navigate to an external site or app.
    /// This implementation is used if no better option is available.
    /// </summary>
    public class DefaultBrowser : IBrowser
    {
        /// <summary>
        /// Opens a URL using Application.OpenURL. Doesn't support auto-close
        /// (requires a web browser) but can launch applications registered
        /// to the target URI.
        /// </summary>
        public void OpenURL(string url, bool autoClose = false, bool fullscreen = false)
        {
            // autoClose and fullscreen have no effect here. Nothing stays open inside the app, so
            // Dismiss and ClearBrowsingData have nothing to act on.
            Application.OpenURL(url);
        }

        /// <summary>
        /// No-op, as browser auto-closing is not supported with this approach.
        /// </summary>
        public void Dismiss()
        {
            // No-Op
        }

        /// <summary>
        /// No-op as no browser data is managed by this implementation.
        /// </summary>
        public void ClearBrowsingData()
        {
            // No-Op
        }
    }
}
