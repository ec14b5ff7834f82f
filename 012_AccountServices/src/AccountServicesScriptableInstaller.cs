/*
 * Configures, as an editable asset, the account services a game needs and binds them into a
 * Zenject container. InstallBindings runs the groups in a fixed order: optional storage,
 * localization, login, profiles, diagnostics, customization and transitions, then ancillary
 * services. Several steps skip a binding when the container already holds one, so a parent
 * container or an earlier installer can supply its own. Install(DiContainer) lets code run the
 * asset directly by injecting it first. In the editor, OnEnable adds a default start-scene
 * installer entry from the login access mode when none is configured.
 */
using System;
using TalreLin.ApplicationEvents;
using TalreLin.SceneFieldUtility;
using UnityEngine.Serialization;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Synchronization;
using TalreLin.AccountServices.Analytics;
using TalreLin.AccountServices.Commands;
using TalreLin.AccountServices.Payments;
using TalreLin.AccountServices.Rewards;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Diagnostics.Reports;
using TalreLin.AccountServices.MainMenu;
using TalreLin.AccountServices.AppVersion;
using TalreLin.AccountServices.AppVersion.Releases;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.Transitions;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;
using TalreLin.Accessibility;
using Ralvania.Profiles;
using TalreLin.AccountServices.Utilities;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.AppCatalog;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.Commands;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(
        menuName = "TalreLin/Account Services/Create AccountServicesScriptableInstaller",
        fileName = "AccountServicesScriptableInstaller")]
    public class AccountServicesScriptableInstaller : ScriptableObjectInstaller
    {
        /// <summary>
        /// Pairs a scene with the installers meant for it; InstallCustomization binds the whole
        /// list as IEnumerable&lt;SceneInstaller&gt;.
        /// </summary>
        [Serializable]
        public class SceneInstaller
        {
            public SceneField sceneField;
            public List<ScriptableObjectInstaller> installers;
        }

        /// <summary>
        /// When left empty, InstallStorageIfNecessary binds nothing.
        /// </summary>
        [Header("Storage"), Tooltip("You can either install it yourself, or use a scriptable installer here")] [SerializeField] 
        internal StorageScriptableInstaller storageScriptableInstaller;
        
        /// <summary>
        /// The login access mode supplies IsPro, the default start scene and the defaults used by
        /// the fallback methods below. InjectOptional lets a container binding of LoginAccessMode
        /// replace the serialized asset when Install(DiContainer) injects this object.
        /// </summary>
        [Header("User Login Service")]
        [InjectOptional]
        [FormerlySerializedAs("mode")] [SerializeField] internal LoginAccessMode loginAccessMode;
        [SerializeField] internal LoginRefreshController.Settings loginRefreshControllerSettings;
        [SerializeField] internal BackendScriptableInstaller backendScriptableInstaller;
        [SerializeField] internal UserPlaySessionScriptableInstaller userSessionManagerInstaller;
        
        public bool IsPro => loginAccessMode.IsPro;
        public LoginAccessMode LoginAccessMode => loginAccessMode;
        public SceneField StartScene => loginAccessMode.DefaultStartScene;
        public IEnumerable<SceneInstaller> SceneInstallers => sceneInstallers;
        /// <summary>
        /// Serialized list behind SceneInstallers; in the editor
        /// FallbackToDefaultStartSceneController may append to it.
        /// </summary>
        [SerializeField] internal List<SceneInstaller> sceneInstallers;
        
        /// <summary>
        /// These three commands become the start, reload and quit entries of
        /// ProfileSessionCommandManager.Session.Settings.
        /// </summary>
        [Header("Profile Synchronization Service")]
        [SerializeField] internal CommandScriptableObject startProfileCommand;
        [SerializeField] internal CommandScriptableObject reloadProfileCommand;
        [SerializeField] internal CommandScriptableObject quitProfileCommand;
        [SerializeField] internal ProfileManagerScriptableInstaller profileManagerInstaller;
        public ProfileManagerScriptableInstaller ProfileManagerInstaller => profileManagerInstaller;
        public UserPlaySessionScriptableInstaller UserSessionManagerInstaller => userSessionManagerInstaller;
        [SerializeField] internal ProfileStateManagerScriptableInstaller profileStateManagerInstaller;

        /// <summary>
        /// Optional; it is bound only when assigned.
        /// </summary>
        [SerializeField] internal ResetProgressionCommand resetProgressionCommand;

        [Header("Localization Service")]
        [SerializeField] internal LocaleSettings localeSettings;
        [SerializeField] internal GlocalizationScriptableInstaller glocalizationInstaller;
        /// <summary>
        /// When true, the startup locale is detected from the device and written into the bound
        /// LocaleSettings before glocalizationInstaller runs.
        /// </summary>
        [SerializeField] internal bool autoDetectDefaultLocale = false;

        [Header("Diagnostics Services")]
        [SerializeField] internal AnalyticsScriptableInstaller analyticsInstaller;
        [SerializeField] internal TalreLin.AccountServices.Diagnostics.Installers.DiagnosticsScriptableInstaller diagnosticsInstaller;
        [SerializeField] internal FileLoggerScriptableInstaller fileLoggerInstaller;

        [Header("Ancillary Services")]
        [SerializeField] internal AppReleaseServiceSettings appReleaseServiceSettings;
        /// <summary>
        /// Its useStub and enabled flags are passed straight to the AccessibilityManager built in
        /// InstallAncillaryServices.
        /// </summary>
        [InjectOptional]
        [SerializeField] internal AccessibilityInstaller.Settings accessibilityInstallerSettings;
        [SerializeField] internal TalreLin.AccountServices.Accessibility.AccessibilitySettingsInstaller accessibilitySettingsInstaller;
        [SerializeField] internal TeacherAccessScriptableInstaller teacherAccessInstaller;
        [SerializeField] internal ExplorationModeScriptableInstaller explorationModeInstaller;
        [SerializeField] private StandaloneScriptableInstaller<IAppCatalogSettings> appCatalogInstaller;

        [Header("Customization")]
        [InjectOptional]
        [SerializeField] internal MainMenuController.Settings mainMenuSettings;
        /// <summary>
        /// Used only when no SceneTransitioner.Settings binding exists yet.
        /// </summary>
        [SerializeField] internal SceneTransitioner.Settings fallbackGameTransitioner;
        [SerializeField] internal ScriptableSceneTransitioner defaultTransitioner;

        /// <summary>
        /// For code that holds this asset outside the normal installer flow. Inject fills the
        /// container reference behind Container and the InjectOptional fields, so it must run
        /// before InstallBindings.
        /// </summary>
        public void Install(DiContainer container)
        {
            container.Inject(this);
            InstallBindings();
        }

        /// <summary>
        /// Every group binds into the same Container, and groups that check HasBinding see what
        /// earlier groups and parent containers bound. Moving a group therefore changes which
        /// defaults apply.
        /// </summary>
        public override void InstallBindings()
        {
            InstallStorageIfNecessary();
            
            InstallGlocalizationService();
            
            InstallLoginService();
            
            InstallProfileService();
            
            InstallDiagnosticsServices();
            
            InstallCustomization();
            
            InstallAncillaryServices();
        }

        void InstallStorageIfNecessary()
        {
            // The null-conditional call makes the storage installer optional.
            storageScriptableInstaller?.Install(Container);
        }

        void InstallLoginService()
        {
            Container.BindInstance(LoginAccessMode);
            LoginRefreshControllerInstaller.Install(Container, loginRefreshControllerSettings);
            // Instantiate clones the backend installer asset, so any state the install sets lands
            // on a runtime copy rather than on the project asset.
            Instantiate(backendScriptableInstaller).Install(Container);
            userSessionManagerInstaller.Install(Container);
        }

        void InstallProfileService()
        {
            // QueueForInject defers injecting the command assets until the container processes its
            // queued objects, so their dependencies may be bound later in InstallBindings.
            Container.QueueForInject(startProfileCommand);
            Container.QueueForInject(reloadProfileCommand);
            Container.QueueForInject(quitProfileCommand);
            Container.BindInstance(
                new ProfileSessionCommandManager.Session.Settings
                {
                    start = startProfileCommand,
                    reload = reloadProfileCommand,
                    quit = quitProfileCommand
                });
            profileManagerInstaller.Install(Container);
            profileStateManagerInstaller.Install(Container);
            
            // When set, resetProgressionCommand is bound as one instance under its own type and
            // every interface it implements.
            if (resetProgressionCommand != null)
            {
                Container.BindInterfacesAndSelfTo<ResetProgressionCommand>().FromInstance(resetProgressionCommand).AsSingle();
            }
        }

        void InstallGlocalizationService()
        {
            // A LocaleSettings already bound in this container or a parent takes precedence over
            // the serialized one.
            if (!Container.HasBinding<LocaleSettings>())
            {
                Container.BindInstance(localeSettings);
            }

            // This must come after LocaleSettings is bound, because the detector installer
            // receives LocaleSettings in its constructor and rewrites its defaults before
            // glocalizationInstaller installs.
            if (autoDetectDefaultLocale)
            {
                DefaultLocaleAutoDetectorInstaller.Install(Container);
            }
            glocalizationInstaller.Install(Container);
            LegacyLocalizationManagerInstaller.Install(Container);
            // Binding under ILocaleHandler, IInitializable and IDisposable means Zenject calls
            // Initialize and Dispose on ProfileLocaleManager.
            Container.BindInterfacesTo<ProfileLocaleManager>().AsSingle();
        }

        void InstallDiagnosticsServices()
        {
            // Analytics is required, while the diagnostics and file logger installers are skipped
            // when unassigned.
            analyticsInstaller.Install(Container);
            diagnosticsInstaller?.Install(Container);
            fileLoggerInstaller?.Install(Container);
            
            Container.BindInterfacesTo<CrashReportMetadataUpdater>().AsSingle();
        }

        void InstallAncillaryServices()
        {
            // An IApplicationEventManager bound elsewhere is kept; otherwise the default one is
            // added.
            if (!Container.HasBinding<IApplicationEventManager>())
                Container.BindInterfacesTo<ApplicationEventManager>().AsSingle();
            
            AppVersionInstaller.Install(Container);
            AppReleaseServiceInstaller.Install(Container, appReleaseServiceSettings);
            accessibilitySettingsInstaller?.Install(Container);
            teacherAccessInstaller.Install(Container);
            appCatalogInstaller.Install(Container);
            explorationModeInstaller.Install(Container);
            Container.BindInterfacesTo<UnobservedTaskExceptionHandler>().AsSingle();
            // Container.Resolve runs at install time, not on first use, so
            // UAP_AccessibilityManager must already be bound in this container or a parent when
            // this line executes. The settings flags are read at that same moment.
            Container.BindInstance(new AccessibilityManager(Container.Resolve<UAP_AccessibilityManager>(), accessibilityInstallerSettings.useStub, 
                accessibilityInstallerSettings.isEnabled, accessibilityInstallerSettings.isReaderEnabled, 
                accessibilityInstallerSettings.isTouchBlockerEnabled, accessibilityInstallerSettings.saveEnabledState));
        }

        void InstallCustomization()
        {
            // As with LocaleSettings, an existing MainMenuController.Settings binding wins over
            // mainMenuSettings.
            if(!Container.HasBinding<MainMenuController.Settings>())
                Container.BindInstance(mainMenuSettings);
            Container.BindInstance(SceneInstallers);

            InstallTransition();
        }

        /// <summary>
        /// Virtual, so a derived installer can replace the transition setup. defaultTransitioner is
        /// always bound. The settings, the ITransitioner factory producing SceneTransitioner, and
        /// TransitionerManager are added only when nothing provides them yet.
        /// </summary>
        protected virtual void InstallTransition()
        {
            Container.BindInstance(defaultTransitioner);
            if (!Container.HasBinding<SceneTransitioner.Settings>())
            {
                Container.Bind<SceneTransitioner.Settings>().FromInstance(fallbackGameTransitioner).AsSingle();
            }

            if(!Container.HasBinding<IFactory<ITransitioner>>())
                Container.BindIFactory<ITransitioner>().To<SceneTransitioner>();
            
            if(!Container.HasBinding<ITransitionerManager>())
                Container.BindInterfacesTo<TransitionerManager>().AsSingle();
        }

        /// <summary>
        /// Unity calls OnEnable when the asset is loaded or re-enabled, so the fallback runs
        /// without any explicit call.
        /// </summary>
        void OnEnable()
        {
            FallbackToDefaultsIfNecessary();
        }

        /// <summary>
        /// Runs only in the editor and only when a login access mode is assigned. Example: with an
        /// empty sceneInstallers list and a mode whose DefaultStartSceneController is set, one
        /// entry is added that pairs DefaultStartScene with that controller. A non-empty list is
        /// left as it is.
        /// </summary>
        void FallbackToDefaultsIfNecessary()
        {
            if (!LoginAccessMode)
                return;
            
            if (!Application.isEditor)
                return;

            // A freshly created asset may hold a null list, so it is replaced with an empty one
            // before Any is called.
            sceneInstallers = sceneInstallers ?? new List<SceneInstaller>();
            if (!sceneInstallers.Any() && LoginAccessMode.DefaultStartSceneController)
            {
                FallbackToDefaultStartSceneController();
            }
            
        }
        
        /// <summary>
        /// Discards the current assignment and uses the login access mode's default profile manager
        /// installer instead.
        /// </summary>
        public void FallbackToDefaultProfileManager()
        {
            profileManagerInstaller = LoginAccessMode.DefaultProfileManagerInstaller;
        }

        /// <summary>
        /// Appends rather than replaces, so calling it on a non-empty list adds another entry; the
        /// null check lets it run on a new asset.
        /// </summary>
        public void FallbackToDefaultStartSceneController()
        {
            sceneInstallers = sceneInstallers ?? new List<SceneInstaller>();
            sceneInstallers.Add(
                new SceneInstaller
                {
                    sceneField = LoginAccessMode.DefaultStartScene,
                    installers = new List<ScriptableObjectInstaller>
                    {
                        LoginAccessMode.DefaultStartSceneController
                    }
                }
            );
        }
    }
}
