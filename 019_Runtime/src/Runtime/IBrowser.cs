namespace Ralvania.Browser
{
    /// <summary>
    /// Implemented by different web browser handlers depending on what
    /// platform is running.
    /// </summary>
    public interface IBrowser
    {
        /// <summary>
        /// Opens the specified URL in a platform-specific manner.
        /// </summary>
        /// <param name="url">The URL to open.</param>
        /// <param name="autoClose">If supported, the browser will close itself if it is re-directed from the opened URL.</param>
        /// <param name="fullscreen">If supported, the browser will cover the entire screen.</param>
        void OpenURL(string url, bool autoClose = false, bool fullscreen = false);

        /// <summary>
        /// Returns to the Unity player if supported won't clear cache.
        /// If you need that use ClearBrowsingData(). Default browser will do nothing.
        /// </summary>
        void Dismiss();

        /// <summary>
        /// Clears browsing data including cache as well as any 
        /// stored preferences or session details. Default browser will
        /// do nothing.
        /// </summary>
        void ClearBrowsingData();
    }
}
