/*
 * Handles a tap on an app entry in a hub list. OpenApp first checks whether the entry is this app.
 * If not, it checks whether the target app is installed, and then either deep-links into it or,
 * behind an optional parent gate, opens its store page. TaskSwitchToApp builds the deep link by
 * adding an optional path and a query string carrying this app's identifier, the current profile,
 * a QA flag and any caller parameters.
 */
using System;
using System.Collections.Generic;
using com.ralvania.familyapp.productdiscovery;
using TellaRel.DeepLink;
using UnityEngine;
using VALROVIA.AppsInstalled;

namespace TellaRel.StudentPass
{
    public static class TellaRelManagerAppSwitchExtension
    {
        public static void OpenApp(this TellaRelManager ralvania, AppItem item, Action onThisAppButtonClicked, bool useParentGate, Dictionary<string, string> additionalQueryParams = null)
        {
            // An entry whose platform URI begins with this app's bundle identifier counts as this
            // app, so only the caller's callback runs.
            if (item.CurrentPlatformUri.StartsWith(Application.identifier))
            {
                onThisAppButtonClicked.Invoke();
                return;
            }

            if (AppInstalledChecker.IsAppInstalled(item.AppInstalledComparisonString))
            {
                ralvania.Analytics?.LogEvent("AppsHub Open Installed App", new Dictionary<string, object>
                {
                    {"app", item.DeepLink}
                });
                
                TaskSwitchToApp(ralvania, item.DeepLink, item.Path, additionalQueryParams);
                return;
            }

            if (useParentGate)
            {
                // The failure callback is null, so a failed gate simply does nothing.
                ralvania.GoTroughParentGate(() =>
                {
                    OnParentGateVerified(ralvania, item);
                }, null);
            }
            else
            {
                OnParentGateVerified(ralvania, item);
            }
        }

        private static void TaskSwitchToApp(TellaRelManager ralvania, string url, string path, Dictionary<string, string> additionalQueryParams)
        {
            // In the editor the switch is skipped entirely, after analytics has already logged the
            // event.
            if (Application.isEditor)
            {
                //cannot switch apps in editor;
                return;
            }

            var queryParameters = "?" + DeepLinkParameters.ReferrerApp + "=" + Application.identifier;
            // The referrer profile is added only when a current profile exists.
            if (ralvania.ProfileManager?.Current != null)
            {
                queryParameters += "&" + DeepLinkParameters.ReferrerProfile + "=" + ralvania.ProfileManager.Current.Id;
            }

            if (QAGUI.Active)
            {
                queryParameters += "&" + DeepLinkParameters.EnableQAGUI + "=true";
            }

            if (additionalQueryParams != null)
            {
                // Caller parameters are appended in dictionary order, after the built-in ones.
                foreach (var (parameterKey, parameterValue) in additionalQueryParams)
                {
                    queryParameters += "&" + parameterKey + "=" + parameterValue;
                }
            }

            if (!String.IsNullOrWhiteSpace(path))
            {
                if (url.EndsWith("://")) //custom url scheme, needs extra slash for deep link handling to work
                {
                    url += path;
                    if (!url.EndsWith("/"))
                    {
                        url += "/";
                    }
                }
            }

            url += queryParameters;

            // Only iOS and Android actually open the link. Other platforms just log a warning.
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    Application.OpenURL(url);
                    break;
                case RuntimePlatform.Android:
                    Application.OpenURL(url);
                    break;
                default:
                    Debug.LogWarning($"Not available on this platform {Application.platform}");
                    break;
            }
        }

        private static void OnParentGateVerified(TellaRelManager ralvania, AppItem item)
        {
            ralvania.Analytics?.LogEvent("AppsHub See Uninstalled App", new Dictionary<string, object>()
            {
                {"app", item.DeepLink}
            });

            OpenStorePage(item);
        }

        private static void OpenStorePage(AppItem item)
        {
            // Only a non-editor iOS build uses the iOS app id. Every other case, including the
            // editor, opens the Play Store web page with CurrentPlatformUri as the package id.
            if (!Application.isEditor && Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL("itms-apps://itunes.apple.com/app/id" + item.IOSAppId);
            }
            else
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=" + item.CurrentPlatformUri);
            }
        }
    }
}
