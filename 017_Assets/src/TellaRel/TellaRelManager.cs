/*
 * Acts as the app-wide hub: a single MonoBehaviour holds the services and settings that other code
 * assigns, and this class calls them to start the app, switch scenes and show gated popups.
 * Initialize must run first. It starts Unity Gaming Services and localization, loads the login
 * session, logs the app open, hooks the one-time start-game analytics and quit analytics, and
 * handles the launch deep link. Most navigation methods pass their work to SceneTransitioner.
 * Before entering the game or launchpad they may synchronize the current profile. The parent-gate
 * flag is shared state: a successful gate sets it and GoToGame clears it.
 */
using System;
using System.Collections.Generic;
using CloudRalvania;
using TellaRel.DeepLink;
using Atom;
using Cysharp.Threading.Tasks;
using TalreLin.Authenticator;
using TalreLin.UniRXExtensions;
using TalreLin.Analytics;
using TalreLin.AppsInstalled;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;
using com.ralvania.browser;
using System.Threading;
using TalreLin.Persistence;
using TellaRel.Backend;
using TellaRel.Challenges;
using TellaRel.Challenges.UI.Rewards;
using TellaRel.Localization;
using TellaRel.Login;
using TellaRel.PurchaseMenu;
using TellaRel.Service;
using TellaRel.StudentPass;
using TellaRel.UserDialogSystem;
using TellaRel.Runtime.Core;
using TalreLin.Views.Spinners;
using OAuthPlugin;
using TellaRel.Runtime.Payment;
using TellaRel.Runtime.Telemetry;
using TellaRel.Events;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using TellaRel.Analytics;
using TellaRel.Runtime.Collect.Scores;
using TellaRel.Runtime.Profiles;
using TellaRel.Tasking;
using TellaRel.Telemetry;
using Ralvania.CloudStorage;

namespace TellaRel
{
    public class TellaRelManager : MonoBehaviour, ILocalizationProvider
    {
        /// <summary>
        /// Static access point for other code; only internal code can assign it, and nothing in
        /// this class sets it.
        /// </summary>
        public static TellaRelManager Instance { get; internal set; }

        [SerializeField] private SpinnerView spinnerView;
        [SerializeField] private UserDialogSystem.UserDialogManager userDialogManager;

        public Action StudentPassMenuClosed;

        /// <summary>
        /// Subscriptions and other resources registered here are disposed together in OnDestroy.
        /// </summary>
        public List<IDisposable> Disposables { get; } = new List<IDisposable>();
        public bool Initialized { get; private set; }

        public TellaRelProductSettings Settings { get; internal set; }

        /// <summary>
        /// Reads and writes go through Settings, so Settings must be assigned before this property
        /// is used.
        /// </summary>
        public Backend.BackendSettings BackendSettings
        {
            get => Settings.BackendSettings;
            internal set => Settings.BackendSettings = value;
        }

        public Session Session { get; internal set; }

        public IAnalytics Analytics { get; internal set; }

        public PurchasingManager PurchasingManager { get; internal set; }

        public ISyncProfileManager ProfileManager { get; internal set; }

        public IProfileSessionManager ProfileSessionManager { get; internal set; }

        public IFactory<IProfile, IProfileStateManager> ProfileStateManagerFactory { get; internal set; }

        public ProfileSynchronizerManager ProfileSynchronizerManager { get; internal set; }

        public RalvaniaEventManager RalvaniaEventManager { get; internal set; }

        public com.ralvania.deeplink.DeepLinkManager DeepLinkManager { get; internal set; }

        public DiagnosticsManager DiagnosticsManager { get; internal set; }

        public TalreLin.Diagnostics.Logs.ApplicationLogger Logger { get; internal set; }
        
        public StudentPassController StudentPassController { get; internal set; }

        public ITellaRelService Service { get; internal set; }

        public ILoginAccessController LoginAccessController { get; internal set; }

        public LoginService LoginService { get; internal set; }

        public AccessService AccessService { get; internal set; }

        public IInternetReachabilityProvider InternetReachabilityProvider { get; internal set; }
        public InternetGate InternetGate { get; internal set; }

        public SlackMessageSender SlackMessageSender { get; internal set; }

        public UICompatibilityManager UICompatibilityManager { get; internal set; }

        public string ReferrerApp { get; private set; }

        /// <summary>
        /// Raised at the start of GoToGame; Initialize subscribes the one-shot start-game analytics
        /// handler to it.
        /// </summary>
        private event Action onGoToGame;

        public UserDialogManager UserDialogManager => userDialogManager;

        public bool IsInternetReachable => InternetReachabilityProvider.IsInternetReachable;

        public SpinnerView Spinner => spinnerView;

        public Func<ICloudStorageService> ResolveCloudStorageService { get; internal set; }

        internal LocalizationProvider LocalizationProvider { get; set; }

        /// <summary>
        /// Order matters here: Unity services and localization are ready before anything else runs.
        /// The Open App event reads Session.Data, so Session must already be assigned. Initialized
        /// becomes true only if every awaited step completes without throwing.
        /// </summary>
        public async UniTask Initialize()
        {
            // Relies on the settings type's boolean conversion, so a missing settings asset stops
            // startup with an exception here.
            if (!Settings)
            {
                throw new Exception($"No settings found with resource path {nameof(TellaRelProductSettings)}");
            }
            
            await InitializeUnityGamingServices();
            
            await LocalizationProvider.Initialize();

            LoginAccessController.LoadSession();

            Analytics.LogEvent("Open App", new Dictionary<string, object>
            {
                { "app_name", Settings.RalvaniaAppName },
                { "app_version", Application.version },
                { "session_count", Session.Data.sessionCount }
            });

            // SendStartGameAnalytics removes itself when it runs, so Start Game is logged on the
            // first GoToGame after this subscription only.
            onGoToGame += SendStartGameAnalytics;

            ReferrerApp = AppInfoUtility.ExtractLaunchParameter(DeepLinkParameters.ReferrerApp);
            
            // The lambda captures this instance and reads Session and Settings at quit time, so
            // both must still be set then.
            Application.quitting += () =>
            {
                Analytics.LogEvent("Close App", new Dictionary<string, object>
                {
                    { "app_name", Settings.RalvaniaAppName },
                    { "app_version", Application.version },
                    { "session_count", Session.Data.sessionCount }
                });
            };
            
            // Deep-link handling comes after the session is loaded, so any student pass parsing
            // happens with login state available.
            await HandleDeeplinkLaunchUrl();

            Initialized = true;
        }

        private async UniTask InitializeUnityGamingServices()
        {
            var environmentName = "production";
            // The environment name is fixed, so every build initializes against the same Unity
            // Services environment.
            await UnityServices.InitializeAsync(new InitializationOptions().SetEnvironmentName(environmentName));
        }

        /// <summary>
        /// The deep-link manager handles the launch URL first. The same URL is then checked for a
        /// student pass enrollment link, and only if that parse returns false is it checked as a
        /// student pass launch link.
        /// </summary>
        private async UniTask HandleDeeplinkLaunchUrl()
        {
            await DeepLinkManager.HandleLaunchUrl();
            var url = Application.absoluteURL;
            if (!StudentPassController.TryParseStudentPassEnrollDeepLink(url))
            {
                StudentPassController.TryParseStudentPassLaunchDeepLink(url);
            }
        }

        public string LocalizeText(string key, params object[] args)
        {
            return LocalizationProvider.LocalizeText(key, args);
        }

        public void GoToTellaRelIntro()
        {
            Debug.Log("GoToTellaRelIntro");
            SceneTransitioner.Start(
                async (token, progress) =>
                {
                    await SceneManager.LoadSceneAsync("TellaRelIntro").ToUniTask();
                }, CancellationToken.None);
        }

        /// <summary>
        /// When a profile session is active, this quits that session and returns without loading
        /// the game menu scene itself. Otherwise it loads TellaRelGameMenu.
        /// </summary>
        public void GoToProfileMenu()
        {
            Debug.Log("GoToProfileMenu");
            SceneTransitioner.Start(
                async (token, progress) =>
                {
                    await ScreenOrientationUtility.RestoreProductOrientation();
                    if (ProfileSessionManager.GetCurrent() != null)
                    {
                        // Prefers the manager's current profile and falls back to the active
                        // session's own profile when there is none.
                        await ProfileSessionManager.Quit(ProfileManager.Current ?? ProfileSessionManager.GetCurrent().Profile);
                        return;
                    }
                    await SceneManager.LoadSceneAsync("TellaRelGameMenu").ToUniTask();
                }, CancellationToken.None);
        }

        /// <summary>
        /// Completes only after the login scene has loaded and its controller has been configured,
        /// so callers can await the whole setup.
        /// </summary>
        public async UniTask GoToTellaRelLoginMenu(
            LoginScreenLaunchData.Actions destination,
            bool skipSharedLogin,
            bool skipWebLogin,
            Action onLoginSuccess,
            Action onLoginFailed)
        {
            Debug.Log("GoToTellaRelLoginMenu");

            // The transition runs on its own. This completion source lets the method wait for the
            // scene load before searching for the controller.
            var showLoginScreenTask = new UniTaskCompletionSource();
            SceneTransitioner.Start(
                async (token, progress) =>
                {
                    await ScreenOrientationUtility.ForcePortrait();
                    await SceneManager.LoadSceneAsync("TellaRelLoginMenu").ToUniTask();
                    showLoginScreenTask.TrySetResult();
                }, CancellationToken.None);
            
            await showLoginScreenTask.Task;
            
            // Expects the freshly loaded scene to contain a TellaRelLoginMenuController. All
            // options are assigned before Initialize so the controller starts with them.
            var tellaRelLoginMenuController = FindObjectOfType<TellaRelLoginMenuController>();
            tellaRelLoginMenuController.Destination = destination;
            tellaRelLoginMenuController.SkipSharedLogin = skipSharedLogin;
            tellaRelLoginMenuController.SkipWebLogin = skipWebLogin;
            tellaRelLoginMenuController.OnLoginSuccessCallback = onLoginSuccess;
            tellaRelLoginMenuController.OnLoginFailedCallback = onLoginFailed;
            tellaRelLoginMenuController.Initialize();
        }

        public void GoToPurchaseMenu(string purchaseFlowEntryPoint)
        {
            Debug.Log("GoToPurchaseMenu");

            SceneTransitioner.Start(async (token, progress) =>
            {
                // Any running profile session is torn down before the purchase scene replaces it.
                var session = ProfileSessionManager.GetCurrent();
                if (session != null)
                {
                    await session.TearDown();
                }
                // Set as a static value before the scene loads, so the purchase controller can
                // read the entry point when it starts.
                TellaRelPurchaseController.PurchaseFlowEntryPoint = purchaseFlowEntryPoint;
                await SceneManager.LoadSceneAsync("TellaRelPurchaseMenu").ToUniTask();
            }, CancellationToken.None);
        }

        public void GoToStudentPassMenu()
        {
            Debug.Log("TellaRelManager.GoToStudentPassMenu");
            LoadStudentPassMenu().Forget();
        }

        private async UniTask LoadStudentPassMenu()
        {
            // Additive loading keeps the current scene underneath the student pass menu.
            await SceneManager.LoadSceneAsync("RalvaniaStudentPassMenu", mode: LoadSceneMode.Additive).ToUniTask();
        }

        /// <summary>
        /// The Shown event is logged when this method is called, not when the result is subscribed.
        /// The dialog is requested only on subscription, because Observable.Create defers it. Each
        /// dialog result is logged as Click Buy or Click Dismiss and then passed to the observer. A
        /// true result also opens the purchase menu; dialog errors are forwarded to the observer.
        /// </summary>
        public IObservable<bool> ShowLockedForTrialPopup()
        {
            Analytics.LogEvent("FreePlay Locked Popup",
                new Dictionary<string, object>
                {
                    { "Shown", true }
                });

            return Observable.Create<bool>((o) =>
                userDialogManager.RequestCancellableAlert(
                        LocalizeText("locked_for_trial_popup_message"),
                        LocalizeText("locked_for_trial_popup_buy"))
                    .Subscribe((popupResult) =>
                        {
                            if (popupResult)
                            {
                                Analytics.LogEvent("FreePlay Locked Popup",
                                    new Dictionary<string, object>
                                    {
                                        { "Click Buy", true }
                                    });
                                GoToPurchaseMenu("Locked Feature Paywall");
                            }
                            else
                            {
                                Analytics.LogEvent("FreePlay Locked Popup",
                                    new Dictionary<string, object>
                                    {
                                        { "Click Dismiss", true }
                                    });
                            }

                            o.OnNext(popupResult);
                        },
                        o.OnError));
        }

        /// <summary>
        /// A true choice runs actionBuy, or opens the purchase menu with the upsell entry point if
        /// none was given. A false choice runs actionPlayForFree if present. AddTo ties the
        /// subscription to this component's lifetime.
        /// </summary>
        public void ShowFreeplayInfoPopup(Action actionBuy = null, Action actionPlayForFree = null)
        {
            userDialogManager.RequestChoice(null,
                    LocalizeText("cancel_payment_popup_message"),
                    LocalizeText("cancel_payment_popup_buy"),
                    LocalizeText("cancel_payment_popup_continue_trial"))
                .Subscribe(popupResult =>
                {
                    if (popupResult)
                    {
                        if (actionBuy == null)
                        {
                            GoToPurchaseMenu("Freemium Upsale Prompt");
                            return;
                        }

                        actionBuy.Invoke();
                        return;
                    }

                    actionPlayForFree?.Invoke();
                })
                .AddTo(this);
        }

        public void GoToQuickGameMenu()
        {
            Debug.Log("GoToQuickGameMenu");
            // Loads additively and does not await the load or use the scene transitioner.
            SceneManager.LoadSceneAsync("TellaRelQuickGameMenu", mode: LoadSceneMode.Additive);
        }

        /// <summary>
        /// Identical to GoToLaunchpadMenu.
        /// </summary>
        public void GoToAppsHubMenu()
        {
            GoToLaunchpadMenu();
        }

        public void GoToLaunchpadMenu()
        {
            Debug.Log("GoToLaunchpadMenu");
            SceneTransitioner.Start(
                async (token, progress) =>
                {
                    // Synchronizes the current profile, when the session allows it, before
                    // changing orientation and loading the launchpad.
                    await SynchronizeProfileIfNecessary(ProfileManager.Current, token);
                    await ScreenOrientationUtility.ForcePortrait();
                    await SceneManager.LoadSceneAsync("TellaRelLaunchpad").ToUniTask();
                }, CancellationToken.None);
        }

        private void SendStartGameAnalytics()
        {
            onGoToGame -= SendStartGameAnalytics;
            Analytics.LogEvent("Start Game", new Dictionary<string, object>()
            {
                {"session_count", Session.Data.sessionCount},
                {"has_free_access", AccessService.HasFreeAccess},
                {"has_premium_access", AccessService.HasPremiumAccess},
                {"has_student_pass_access", AccessService.HasStudentPassAccessToCurrentApp}
            });
        }

        public async UniTask GoToGame()
        {
            // Only the user id is logged, despite the access-type label.
            Debug.Log("GoToGame accessType: " +
                         $"userId:{Session.Data.userId}"
            );
            
            Analytics.SetUserProperty("is_stub_user", Session.Data.IsStubUser);

            // The first call after Initialize logs Start Game through the self-removing handler.
            onGoToGame?.Invoke();

            // With no current profile, a new Profile stands in so the id checks below can run.
            IProfile currentProfile = ProfileManager.Current ?? new Profile();
            
            // These two ids count as a profile without a chosen name.
            var isMissingUserName = currentProfile.Id == "default_k_family_user" ||
                                    currentProfile.Id == "auto";
            
            // Both operands are bool, so the non-short-circuit & gives the same result as &&. For
            // example, a non-stub user whose profile id is auto is sent to the profile menu
            // instead of the game.
            if (!Session.Data.IsStubUser &
                isMissingUserName)
            {
                GoToProfileMenu();
                return;
            }
            
            Debug.Log("GoToGameStartProfile" +
                      $" profile.Id:{currentProfile.Id}");

            // Clearing the flag means the parent gate is shown again after the player enters the
            // game.
            parentAccessGranted = false;

            var gameSceneLoadedCompletionSource = new UniTaskCompletionSource();
            SceneTransitioner.Start(
                async (token, progress) =>
                {
                    await ScreenOrientationUtility.RestoreProductOrientation();
                    
                    // Synchronization is given ProfileManager.Current, which may be null and is
                    // then skipped. The started session uses the fallback Profile.
                    var profile = ProfileManager.Current ?? new Profile();
                    await SynchronizeProfileIfNecessary(ProfileManager.Current, token);
                    // The automatic state transfer runs on the profile before its session starts.
                    new ProfileAutoStateTransferor(ProfileStateManagerFactory)
                        .TryAutoStateTransfer(profile);
                    await ProfileSessionManager.Start(profile);
                    gameSceneLoadedCompletionSource.TrySetResult();
                }, CancellationToken.None);

            // Completes only once ProfileSessionManager.Start has finished inside the transition.
            await gameSceneLoadedCompletionSource.Task;
        }

        /// <summary>
        /// Returns the same profile instance it received and does nothing when the user is not
        /// logged in with a live session or the profile is null. Cancellation is suppressed rather
        /// than thrown. Any other exception is logged, and the caller continues with the
        /// unsynchronized profile.
        /// </summary>
        private async UniTask<IProfile> SynchronizeProfileIfNecessary(IProfile profile,
            CancellationToken cancellationToken)
        {
            if (!LoginAccessController.LoggedInAndSessionNotExpired())
            {
                return profile;
            }

            if (profile == null)
            {
                return profile;
            }

            try
            {
                await ProfileManager.Synchronize(profile, cancellationToken)
                    .SuppressCancellationThrow();
            }
            catch (Exception e)
            {
                Debug.Log($"Impossible to synchronize, start anyways {profile}. Exception: {e.Message}");
            }

            return profile;
        }

        /// <summary>
        /// The launchpad is chosen only when there is no referrer app, the setting is enabled, the
        /// session count is above the threshold, and the user has no student pass access to this
        /// app. For example, with a threshold of 3, a session count of 4 opens the launchpad and a
        /// count of 3 goes to the game.
        /// </summary>
        public void GoToGameOrAppsHub()
        {
            if (string.IsNullOrEmpty(ReferrerApp) &&
                Settings.ShowAppsHubAtStart &&
                Session.Data.sessionCount > Settings.SessionsBeforeShowingAppsHub &&
                !AccessService.HasStudentPassAccessToCurrentApp)
            {
                GoToLaunchpadMenu();
                return;
            }

            GoToGame().Forget();
        }

        /// <summary>
        /// Remembers a passed parent gate so later calls skip the dialog until GoToGame clears it.
        /// </summary>
        private bool parentAccessGranted = false;

        private void OnDestroy()
        {
            // Null entries are skipped. The list itself is not cleared after disposal.
            foreach (var disposable in Disposables)
            {
                disposable?.Dispose();
            }
        }

        /// <summary>
        /// The gate is bypassed when it was already passed, when the user has student pass access
        /// to this app, or when a student pass redemption is pending. In that case the verified
        /// callback runs at once. Otherwise the dialog opens: only a Success result sets the flag
        /// and runs actionOnAgeVerified, and every other result runs actionOnClose.
        /// </summary>
        public void GoTroughParentGate(Action actionOnAgeVerified, Action actionOnClose)
        {
            if (parentAccessGranted ||
                AccessService.HasStudentPassAccessToCurrentApp ||
                StudentPassController.RedeemingIsPending)
            {
                actionOnAgeVerified?.Invoke();
                return;
            }

            Analytics.LogEvent("Reach Parent Gate Screen");

            UserDialogManager.RequestCancellableParentsGateDialog().Subscribe(result =>
            {
                if (result == ParentsGateDialogResult.Success)
                {
                    parentAccessGranted = true;
                    actionOnAgeVerified?.Invoke();
                    return;
                }

                actionOnClose?.Invoke();
            }).AddTo(this);
        }

        /// <summary>
        /// Both modal methods pass their arguments unchanged to UICompatibilityManager.
        /// </summary>
        public async UniTask ShowUIModal(object source, CancellationToken cancellationToken = default, IProgress<float> progress = null)
            => await UICompatibilityManager.ShowUIModal(source, cancellationToken, progress);
        public async UniTask CloseUIModal(object source, CancellationToken cancellationToken = default, IProgress<float> progress = null)
            => await UICompatibilityManager.CloseUIModal(source, cancellationToken, progress);
    }
}
