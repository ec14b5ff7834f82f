/*
 * Sends Android browser requests either to Unity's Application.OpenURL or to a singleton in a Java
 * plugin class. OpenURL records whether fullscreen was requested. Dismiss and ClearBrowsingData
 * check that flag, so they reach the plugin only when the latest open was fullscreen.
 */
using UnityEngine;

namespace Ralvania.Browser
{
    /// <summary>
    /// Handles the Unity-specific calls to the webbrowser framework for Android.
    /// </summary>
    public class AndroidBrowser : IBrowser
    {
        private const string pluginName = "valrovia.backend.browser.AndroidEmbeddedBrowser";
        private bool usingFullscreen = false;

        public void OpenURL(string url, bool autoClose, bool fullscreen)
        {
            // Stored for Dismiss and ClearBrowsingData, so the most recent OpenURL call decides
            // whether they act.
            usingFullscreen = fullscreen;

            if (usingFullscreen)
                CallPluginMethod("showWebView", url, autoClose);
            else
                Application.OpenURL(url);
        }

        public void Dismiss()
        {
            if (usingFullscreen)
                CallPluginMethod("closeWebView");
        }

        public void ClearBrowsingData()
        {
            if (usingFullscreen)
                CallPluginMethod("clearBrowsingData");
        }

        public void CallPluginMethod(string methodName, params object[] args)
        {
            using (var webViewClass = new AndroidJavaClass(pluginName))
            using (var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Hands the current Unity activity to the plugin class on every call, before
                // getInstance is asked for the singleton.
                webViewClass.SetStatic<AndroidJavaObject>("mainActivity", activity);

                using (var webViewInstance = webViewClass.CallStatic<AndroidJavaObject>("getInstance"))
                {
                    webViewInstance.Call(methodName, args);
                }
            }
        }
    }
}
