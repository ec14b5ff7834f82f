/*
 * Forwards app events to IAnalytics. Initialize configures the backend with the API key and
 * application name before anything else. It then logs the starting scene, sets the current user's
 * properties and a possible accessibility launch event, and subscribes to diagnostics, user,
 * profile and scene events, so every handler logs to an already initialized backend. Dispose
 * removes the same handlers. Scene loads are only logged for scenes whose name appears in
 * settings.scenes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Diagnostics;
using TalreLin.AccountServices.Login;
using TalreLin.Accessibility;
using TalreLin.Analytics;
using TalreLin.SceneFieldUtility;
using Ralvania.Profiles;
using VALROVIA.Backend.UserBackend;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.Analytics
{
    public class AnalyticsManager : IInitializable, IDisposable
    {
        [Serializable]
        public class Settings
        {
            public string apiKey;
            public string applicationName;
            public List<SceneField> scenes;
        }

        [Inject] private IAnalytics analytics;
        [Inject] private IUserTypeManager userTypeManager;
        [Inject] private IProfileManager profileManager;
        [Inject] private ILoginAccessController loginAccessController;
        [Inject] private Settings settings;
        [Inject] private AccessibilityManager accessibilityManager;
        [Inject] private DiagnosticsReporterViewController diagnosticsReporterViewController;

        public void Initialize()
        {
            analytics.Initialize(settings.apiKey, settings.applicationName);

            // sceneLoaded is subscribed only at the end of Initialize, so the scene already active
            // at that moment is checked here by hand.
            var firstScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            if (settings.scenes.Any(s => s.SceneName == firstScene.name))
                analytics.LogEvent("Load Scene", new Dictionary<string, object>
                {
                    { "scene_name", firstScene.name }
                });

            // Covers the user who is already current, because the OnCurrentUserChanged handler
            // only sees changes that occur after subscription.
            InitializeUserProperties(loginAccessController.CurrentUser);

            // This event is logged once per Initialize, and only when the accessibility manager is
            // not a stub and accessibility is both enabled and active.
            if(!accessibilityManager.UseStub && accessibilityManager.IsEnabled && accessibilityManager.IsActived)
                analytics.LogEvent("Launch With Accessibility");

            diagnosticsReporterViewController.OnSendDiagnosticReport += OnSendDiagnosticReport;
            loginAccessController.OnCurrentUserChanged       += InitializeUserProperties;
            profileManager.onRemoved                 += OnProfileRemoved;
            profileManager.onAdded                   += OnProfileAdded;
            profileManager.onSelected                += OnProfileSelected;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded     += OnSceneLoad;
        }

        private void OnSendDiagnosticReport()
        {
            analytics.LogEvent("Send Diagnostic Report");
        }

        private void InitializeUserProperties(IUserInfo currentUser)
        {
            // A null user sets nothing, so no id or user_type is sent until a non-null user
            // arrives.
            if (currentUser == null)
                return;

            analytics.SetUserID(currentUser.Id);
            // user_type is read from IUserTypeManager at the time of the call and sent as the enum
            // name, for example "Teacher".
            analytics.SetUserProperty("user_type", userTypeManager.UserType.ToString());

        }

        private void OnProfileSelected(IProfile profile)
        {
            analytics.SetUserProperty("current_profile_name", profile.Nickname);
            analytics.LogEvent("Select Profile", new Dictionary<string, object>
            {
                { "profile_name", profile.Nickname }
            });
        }

        private void OnProfileAdded(IProfile profile)
        {
            // profile_count is recounted from the manager on every add and remove rather than
            // being tracked incrementally.
            analytics.SetUserProperty("profile_count", profileManager.Count());
            analytics.LogEvent("Add Profile", new Dictionary<string, object>
            {
                { "profile_name", profile.Nickname }
            });
        }

        private void OnProfileRemoved(IProfile profile)
        {
            analytics.SetUserProperty("profile_count", profileManager.Count());
            analytics.LogEvent("Remove Profile", new Dictionary<string, object>
            {
                { "profile_name", profile.Nickname }
            });
        }

        /// <summary>
        /// Unsubscribes exactly the handlers added in Initialize; the sceneLoaded handler is on a
        /// static event, so it would otherwise keep this object reachable.
        /// </summary>
        public void Dispose()
        {
            diagnosticsReporterViewController.OnSendDiagnosticReport -= OnSendDiagnosticReport;
            loginAccessController.OnCurrentUserChanged       -= InitializeUserProperties;
            profileManager.onRemoved                         -= OnProfileRemoved;
            profileManager.onAdded                           -= OnProfileAdded;
            profileManager.onSelected                        -= OnProfileSelected;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded     -= OnSceneLoad;
        }

        /// <summary>
        /// The filter compares names only, so both single and additive loads of a listed scene are
        /// logged.
        /// </summary>
        private void OnSceneLoad(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode)
        {
            if(settings.scenes.Any(s => s.SceneName == scene.name))
                analytics.LogEvent("Load Scene", new Dictionary<string, object>
                {
                    { "scene_name", scene.name }
                });
        }
    }
}
