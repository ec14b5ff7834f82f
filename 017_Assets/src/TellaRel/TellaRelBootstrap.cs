/*
 * Wires the services into the manager in a single Awake, ordered so each constructor gets objects
 * that already exist: settings and session first, then the login controller, then the backend,
 * access and purchasing services that take it. Several later services receive the manager itself
 * rather than single members. Initialization is then started without being awaited.
 */
using com.ralvania.deeplink;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using TalreLin.Diagnostics.Logs;
using TalreLin.Diagnostics.Reports;
using TellaRel.Localization;
using TellaRel.Login;
using TellaRel.PurchaseMenu;
using TellaRel.Service;
using TellaRel.StudentPass;
using UnityEngine;
using VALROVIA.Persistence;
using VALROVIA.RalvaniaSharedLogin;

namespace TellaRel
{
    // The composition root of the family app, on the TellaRelIntro scene's manager: it makes the manager the instance kept
    // across scenes, creates the services that it holds from the product settings, then initializes it. A second manager
    // (the intro scene loaded again) leaves the first in place.
    [RequireComponent(typeof(TellaRelManager))]
    public class TellaRelBootstrap : MonoBehaviour
    {
        private void Awake()
        {
            // Instance is assigned only below, so a non-null value means an earlier manager is
            // still alive. The duplicate object is destroyed and no services are created.
            if (TellaRelManager.Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            // Set before DontDestroyOnLoad and before any service is created, so the duplicate
            // check above holds from this point on.
            var manager = TellaRelManager.Instance = GetComponent<TellaRelManager>();
            DontDestroyOnLoad(gameObject);

            // Loaded first, because most of the constructors below read these settings.
            var settings = manager.Settings = TellaRelProductSettings.Load();
            // A single storage object, created with "TellaRel.", is shared by the session and the
            // profile system installer.
            var storage = new DataPersistence("TellaRel.");

            // File logging is attached only when the settings enable it; otherwise the logger
            // receives null for its appenders.
            manager.Logger = new ApplicationLogger(settings.LoggerEnabled ? new ILogAppender[] { new FileLogger(settings.FileLoggerSettings) } : null, settings.ApplicationLoggerSettings);
            manager.Session = new Session(storage);
            var analytics = new AmplitudeAnalytics();
            analytics.Initialize(settings.AmplitudeAPIKey, settings.RalvaniaAppName);
            manager.Analytics = analytics;
            manager.LocalizationProvider = new LocalizationProvider("TellaRel");
            manager.InternetReachabilityProvider = new InternetReachabilityProvider();

            // Created before the backend and access services, because both of them take it.
            var loginAccessController = new LoginAccessController(manager, new SharedLoginStorage());
            manager.LoginAccessController = loginAccessController;
            var service = new TellaRelServiceBackend(settings.BackendSettings, loginAccessController, settings.XRalvaniaTracking, settings.BackendSettings.OAuthSettings);
            manager.Service = service;
            // AccessService works on the same Session object the manager holds, so the user data
            // it saves is visible through the manager.
            manager.AccessService = new AccessService(manager.Session, service, loginAccessController, settings.FeatureName);
            manager.SlackMessageSender = new SlackMessageSender(manager);
            manager.PurchasingManager = new PurchasingManager(settings.FeatureName, settings.NonConsumablesSettings, service, new Store(), loginAccessController, manager.SlackMessageSender);
            // Runs only after the storage, session and login controller exist, since it takes all
            // three.
            settings.ProfileSystemInstaller.Install(manager, storage, manager.Session, loginAccessController, settings, settings.BackendSettings);
            manager.LoginService = new LoginService(manager);

            manager.DeepLinkManager = new DeepLinkManager();
            // The student pass controller is registered as a deep link listener right after it is
            // created.
            manager.StudentPassController = new StudentPassController(manager);
            manager.DeepLinkManager.AddListener(manager.StudentPassController);

            var reportBuilder = new DiagnosticsFolderReportBuilder(settings.DiagnosticsFolderReportBuilderSettings);
            manager.DiagnosticsManager = new DiagnosticsManager(new DiagnosticsReporter(settings.DiagnosticsReporterSettings, reportBuilder));
            manager.InternetGate = new InternetGate(manager);
            manager.UICompatibilityManager = new UICompatibilityManager(settings.BeforeShowUIModalCommand, settings.AfterClosingUIModalCommand);

            // Only these five objects are added to manager.Disposables.
            manager.Disposables.AddRange(new System.IDisposable[] { service, manager.PurchasingManager, manager.DeepLinkManager, manager.StudentPassController, manager.InternetGate });

            // Initialize is started but not awaited, so Awake returns at once; Forget hands any
            // exception to UniTask's unhandled-exception handling.
            manager.Initialize().Forget();
        }

        private class InternetReachabilityProvider : IInternetReachabilityProvider
        {
            /// <summary>
            /// Any reachability other than NotReachable counts, whether carrier data or a local
            /// network; it does not show that a server will answer.
            /// </summary>
            public bool IsInternetReachable => Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
