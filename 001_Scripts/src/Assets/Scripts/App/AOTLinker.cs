/*
 * Calls a long list of constructors once each, from one static method, so the build keeps the
 * app's injected services, stubs, installers and loggers. Each statement creates an object and
 * discards it at once. Zenject builds bound types through reflection, and a code-stripping linker
 * cannot follow reflection. A direct `new` inside code marked [Preserve] gives the linker a
 * concrete reference to each constructor and its nested Settings types. Every argument is cast to
 * the type its parameter declares, so each call binds to one specific constructor overload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;
using Zenject;

namespace TalreLin.BigNumbers.App
{
    /// <summary>
    /// The class is static and has no public members; its only member is the preserved method
    /// below.
    /// </summary>
    public static class AOTLinker
    {
        /// <summary>
        /// Unity's Preserve attribute stops the managed code stripper from removing this method.
        /// Keeping the method also keeps every constructor it references.
        /// </summary>
        [Preserve]
        private static void AOTPatch()
        {
            // References the scene-context loader with a SceneContext, a new SceneContextRegistry
            // and the loader's nested Settings type, so all three constructors stay referenced.
            new TalreLin.Zenject.SceneContextHierarchy.SceneContextLoader((SceneContext)null, (SceneContextRegistry)new SceneContextRegistry(), new TalreLin.Zenject.SceneContextHierarchy.SceneContextLoader.Settings());
                         
            // One nested expression reaches several constructors at once. SyncProfileManager is
            // built over a ProfileManager given an int, a ProfileUserService that wraps a student
            // service stub, and a ProfileSynchronizerManager fed by the stub synchronizer factory.
            // The casts spell out the generic IFactory and ISynchronizerManager forms over
            // IProfile that the parameters declare.
            new Ralvania.Profiles.Synchronization.SyncProfileManager((Ralvania.Profiles.IProfileManager) new Ralvania.Profiles.ProfileManager(10), (Ralvania.Profiles.Service.IProfileService)new TalreLin.AccountServices.Profiles.ProfileUserService((UserBackend.Student.IStudentService)new VALROVIA.Backend.UserBackend.Stubs.UserStudentService("", (VALROVIA.Persistence.ISerializor<string>)null)), (Ralvania.Synchronization.ISynchronizerManager<Ralvania.Profiles.IProfile>)new Ralvania.Profiles.Synchronization.ProfileSynchronizerManager((Ralvania.Synchronization.IFactory<Ralvania.Profiles.IProfile, Ralvania.Synchronization.ISynchronizer<Ralvania.Profiles.IProfile>>)new Ralvania.Profiles.Synchronization.ProfileSynchronizerFactoryStub()));
            // The real activity report service; the next statement covers its stub counterpart.
            new VALROVIA.Backend.UserBackend.ActivityReportService(string.Empty, (VALROVIA.Persistence.ISerializor<string>)null);
            // The stub variant is built from three testing stubs: backend, network, and an
            // authenticator constructed with true. The same trio recurs for the group and claim
            // stubs below.
            new VALROVIA.Backend.UserBackend.Testing.ActivityReportServiceStub((VALROVIA.Backend.UserBackend.Testing.IBackendStub)new VALROVIA.Backend.UserBackend.Testing.BackendStub(), (VALROVIA.Backend.UserBackend.Testing.IAuthenticatorStub)new VALROVIA.Backend.UserBackend.Testing.AuthenticatorStub((bool)true),                                                                                                         (VALROVIA.Backend.UserBackend.Testing.INetworkStub)new VALROVIA.Backend.UserBackend.Testing.NetworkStub());
            // LoginAccessController is reached through a UserServiceAdapter that combines a
            // UserTypeManager, a student service and a teacher service. The UserTypeManager's
            // UserType is given as enum value 0, cast directly. The doubled casts and the casts on
            // null bind every argument, including the null ones, to a single parameter type.
            new VALROVIA.LoginAccess.LoginAccessController((VALROVIA.Backend.OAuth.IOAuthManager)null, (VALROVIA.Backend.UserBackend.IUserService<VALROVIA.Backend.UserBackend.IUserInfo>)( VALROVIA.Backend.UserBackend.IUserService<VALROVIA.Backend.UserBackend.IUserInfo>) new TalreLin.AccountServices.Login.UserServiceAdapter((TalreLin.AccountServices.Login.IUserTypeManager)(TalreLin.AccountServices.Login.IUserTypeManager) new TalreLin.AccountServices.Login.UserTypeManager((VALROVIA.Persistence.IFullDataStorage)null, (System.Collections.Generic.IEnumerable<TalreLin.AccountServices.Login.IUserTypeObserver>)null, (TalreLin.AccountServices.Login.Controllers.UserType)(TalreLin.AccountServices.Login.Controllers.UserType)0), (VALROVIA.Backend.UserBackend.IUserService<VALROVIA.Backend.UserBackend.UserStudentInfo>)( VALROVIA.Backend.UserBackend.IUserService<VALROVIA.Backend.UserBackend.UserStudentInfo>) new VALROVIA.Backend.UserBackend.Stubs.UserStudentService(string.Empty, (VALROVIA.Persistence.ISerializor<string>)null), (VALROVIA.Backend.UserBackend.IUserService<VALROVIA.Backend.UserBackend.UserTeacherInfo>)( VALROVIA.Backend.UserBackend.IUserService<VALROVIA.Backend.UserBackend.UserTeacherInfo>) new VALROVIA.Backend.UserBackend.UserTeacherService(string.Empty, (VALROVIA.Persistence.ISerializor<string>)null)), (VALROVIA.Persistence.IFullDataStorage)null, (VALROVIA.LoginAccess.LoginAccessController.Settings)new VALROVIA.LoginAccess.LoginAccessController.Settings());

            // Real group service, paired with its stub in the next statement.
            new VALROVIA.Backend.UserBackend.GroupService(string.Empty, (VALROVIA.Persistence.ISerializor<string>)null);
            // Uses the same backend, authenticator and network stub set as the activity report
            // stub.
            new VALROVIA.Backend.UserBackend.GroupServiceStub((VALROVIA.Backend.UserBackend.Testing.IBackendStub)new VALROVIA.Backend.UserBackend.Testing.BackendStub(), (VALROVIA.Backend.UserBackend.Testing.IAuthenticatorStub)new VALROVIA.Backend.UserBackend.Testing.AuthenticatorStub((bool)true), (VALROVIA.Backend.UserBackend.Testing.INetworkStub)new VALROVIA.Backend.UserBackend.Testing.NetworkStub());

            // External authorization provider service, followed by a parameterless stub for it
            // from the cloud storage namespace.
            new VALROVIA.Backend.UserBackend.ExternalAuthorizationProviderService(string.Empty, (VALROVIA.Persistence.ISerializor<string>)null);
            new TalreLin.AccountServices.Profiles.Synchronization.CloudStorage.ExternalAuthorizationProviderStub();

            // Also reached inside the SyncProfileManager expression above; here it stands as a
            // statement of its own.
            new TalreLin.AccountServices.Profiles.ProfileUserService((UserBackend.Student.IStudentService)new VALROVIA.Backend.UserBackend.Stubs.UserStudentService(string.Empty, (VALROVIA.Persistence.ISerializor<string>)null));

            // App release service and its stub, both parameterless.
            new TalreLin.AccountServices.AppVersion.Releases.AppReleaseService();
            new TalreLin.AccountServices.AppVersion.Releases.AppReleaseServiceStub();

            // Cloud storage SAS service composed of two parts. One is a SAS provider taking two
            // strings and an int; the other is a blob storage service taking an int. Both ints are
            // 20.
            new Ralvania.CloudStorage.SasProvider.CloudStorageSasService((Ralvania.CloudStorage.SasProvider.ISasProviderService)new Ralvania.CloudStorage.SasProvider.SasProviderWithAuthTokenService(string.Empty, string.Empty, (int)20), (Ralvania.CloudStorage.SasProvider.IBlobStorageService)new Ralvania.CloudStorage.SasProvider.BlobStorageService((int)20));

            // Authenticable cloud storage stub over a Ralvania network stub given 0.05f and a
            // cloud storage stub. These Stubs interfaces are separate types from the VALROVIA
            // testing stubs above.
            new TalreLin.AccountServices.Profiles.Synchronization.CloudStorage.AuthenticableCloudStorageServiceStub(string.Empty, (Ralvania.CloudStorage.Stubs.INetworkStub)new Ralvania.CloudStorage.Stubs.NetworkStub(0.05f), (Ralvania.CloudStorage.Stubs.ICloudStorageStub)new Ralvania.CloudStorage.Stubs.CloudStorageStub());
            // ProfileCloudStorageService ties a Profile to an authenticable cloud store, an
            // OAuthenticator and an external authorization provider service. This statement also
            // references the Profile and OAuthenticator constructors.
            new TalreLin.AccountServices.Profiles.Synchronization.CloudStorage.ProfileCloudStorageService((Ralvania.Profiles.IProfile)new Ralvania.Profiles.Profile(), (TalreLin.AccountServices.Profiles.Synchronization.CloudStorage.IAuthenticableCloudStorageService)(TalreLin.AccountServices.Profiles.Synchronization.CloudStorage.IAuthenticableCloudStorageService)null, (VALROVIA.Backend.Authenticator.IAuthenticator)new VALROVIA.Backend.OAuth.OAuthenticator((VALROVIA.Backend.OAuth.IOAuthManager)null), (VALROVIA.Backend.UserBackend.IExternalAuthorizationProviderService)new VALROVIA.Backend.UserBackend.ExternalAuthorizationProviderService((string)null, (VALROVIA.Persistence.ISerializor<string>)null));

            // Front-end proxy variant of the authenticable cloud storage, taking a string and an
            // int.
            new TalreLin.AccountServices.Profiles.Synchronization.CloudStorage.AuthenticableCloudStorageFrontEndProxyService((string)null, (int)20);
            
            // The non-stub ProfileSynchronizerFactory, which takes a sequence of profile
            // synchronizer factories and a factory of trigger sequences; the stub factory used
            // earlier is its counterpart.
            new Ralvania.Profiles.Synchronization.ProfileSynchronizerManager((Ralvania.Synchronization.IFactory<Ralvania.Profiles.IProfile, Ralvania.Synchronization.ISynchronizer<Ralvania.Profiles.IProfile>>)new Ralvania.Profiles.Synchronization.ProfileSynchronizerFactory((System.Collections.Generic.IEnumerable<Ralvania.Synchronization.IFactory<Ralvania.Profiles.IProfile, Ralvania.Synchronization.ISynchronizer<Ralvania.Profiles.IProfile>>>)null, (Ralvania.Synchronization.IFactory<System.Collections.Generic.IEnumerable<Ralvania.Synchronization.ISynchronizationTrigger>>)null));
                       
            // Resume-based sync trigger, built with an ApplicationEventManager over a handler
            // sequence and with the trigger's own nested Settings.
            new TalreLin.AccountServices.Profiles.Synchronization.Triggers.SynchronizeOnResumeTrigger((TalreLin.ApplicationEvents.IApplicationEventManager)new TalreLin.ApplicationEvents.ApplicationEventManager((System.Collections.Generic.IEnumerable<TalreLin.ApplicationEvents.IApplicationEventHandler>)null), new TalreLin.AccountServices.Profiles.Synchronization.Triggers.SynchronizeOnResumeTrigger.Settings());

            // The global:: prefix is needed here. Inside namespace TalreLin.BigNumbers.App, a
            // plain `Zenject` would resolve to TalreLin.Zenject rather than the library's root
            // Zenject namespace, where IFactory lives.
            new TalreLin.AccountServices.Profiles.ProfileSessionCommandManager((Ralvania.Profiles.IProfileManager)null, (global::Zenject.IFactory<Ralvania.Profiles.IProfile, Ralvania.Profiles.Session.IProfileSession>)null);

            // The session manager passed in is a command manager built over a parameterless
            // ProfileManager. This adds the no-argument ProfileManager constructor to the int
            // overload used earlier.
            new TalreLin.AccountServices.Profiles.ProfileSyncStorageOnStateChanged((Ralvania.Profiles.Session.IProfileSessionManager)new TalreLin.AccountServices.Profiles.ProfileSessionCommandManager((Ralvania.Profiles.IProfileManager)new Ralvania.Profiles.ProfileManager(), (global::Zenject.IFactory<Ralvania.Profiles.IProfile, Ralvania.Profiles.Session.IProfileSession>)null));

            // Backend synchronizer for the profile. Its seven parameters are a profile, a profile
            // manager, a login controller, a user type manager, a student service, a group service
            // and a trigger sequence.
            new TalreLin.AccountServices.Profiles.Synchronization.ProfileUserBackendSynchronizer((Ralvania.Profiles.IProfile)null, (Ralvania.Profiles.IProfileManager)null, (VALROVIA.LoginAccess.ILoginAccessController)null, (TalreLin.AccountServices.Login.IUserTypeManager)null, (UserBackend.Student.IStudentService)null, (VALROVIA.Backend.UserBackend.IGroupService)null, (System.Collections.Generic.IEnumerable<Ralvania.Synchronization.ISynchronizationTrigger>)null);
            // Cloud synchronizer for profile state, given a bundle-identifier path provider; its
            // last parameter is CloudStorageSynchronizer's nested Settings type.
            new TalreLin.AccountServices.Profiles.Synchronization.ProfileStateCloudSynchronizer((TalreLin.AccountServices.Profiles.Synchronization.IProfileCloudResourcePathProvider)new TalreLin.AccountServices.Profiles.Synchronization.ApplicationBundleIdentifierCloudResourcePathProvider(), (Ralvania.Profiles.IProfile)new Ralvania.Profiles.Profile(), (Ralvania.Profiles.Session.IProfileSessionManager)null, (global::Zenject.IFactory<Ralvania.Profiles.Session.IProfileSession, Ralvania.Profiles.Synchronization.State.IProfileStateManager>)null, (global::Zenject.IFactory<Ralvania.Profiles.IProfile, Ralvania.Synchronization.ICloudStorageServiceWithRefreshableToken>)null, (System.Collections.Generic.IEnumerable<Ralvania.Synchronization.ISynchronizationTrigger>)null, (Ralvania.Synchronization.CloudStorageSynchronizer.Settings)null);
            // The app's own ProfileStateManager takes its arguments without casts. It pulls in the
            // nested Session constructor, DataStorageManager and JsonUtilitySerializor directly.
            new TalreLin.BigNumbers.App.Synchronization.ProfileStateManager(new TalreLin.AccountServices.Profiles.ProfileSessionCommandManager.Session((Ralvania.Profiles.IProfile)new Ralvania.Profiles.Profile(), (TalreLin.AccountServices.Profiles.ProfileSessionCommandManager.Session.Settings)null, (TalreLin.Transitions.ITransitionerManager)null), new TalreLin.AccountServices.Storage.DataStorageManager((TalreLin.AccountServices.Storage.DataStorageManager.Settings)null, (System.Collections.Generic.IEnumerable<VALROVIA.Persistence.IFullDataStorage>)null), new VALROVIA.Persistence.JsonUtilitySerializor());
            // Resume-triggered storage sync, whose dependencies include a SpinnerView and its own
            // nested Settings.
            new TalreLin.AccountServices.Profiles.ProfileSyncStorageOnResume((TalreLin.ApplicationEvents.IApplicationEventManager)null, (TalreLin.Views.Spinners.SpinnerView)null, (Ralvania.Profiles.Session.IProfileSessionManager)null, (TalreLin.AccountServices.Profiles.ProfileSyncStorageOnResume.Settings)null);

            // Connection checker from its Settings; it appears again, with a constructed Settings,
            // inside the multiplexer below.
            new TalreLin.AccountServices.Backend.ConnectionChecker((TalreLin.AccountServices.Backend.ConnectionChecker.Settings)null);

            // Parameterless JsonSerializor, alongside the JsonUtilitySerializor referenced above.
            new VALROVIA.Persistence.JsonSerializor();

            // AuthenticatorBinder over an authenticator and a sequence of authenticables.
            new TalreLin.AccountServices.Backend.AuthenticatorBinder((VALROVIA.Backend.Authenticator.IAuthenticator)null, (System.Collections.Generic.IEnumerable<VALROVIA.Backend.Authenticator.IAuthenticable>)null);
            // UserPlaySessionManager combines the student and teacher play session managers. Its
            // first parameter is the concrete UserTypeManager class, not the interface.
            new TalreLin.AccountServices.UserSession.UserPlaySessionManager((TalreLin.AccountServices.Login.UserTypeManager)null, new TalreLin.AccountServices.UserSession.UserStudentPlaySessionManager((Ralvania.Profiles.IProfileManager)null,(Ralvania.Profiles.Session.IProfileSessionManager) null, (TalreLin.Transitions.ITransitionerManager)null), new TalreLin.AccountServices.UserSession.UserTeacherPlaySessionManager((TalreLin.Transitions.ITransitionerManager)null));
        
            // The widest statement. The multiplexer is given file-based data storage over an
            // ObjectFileStorer, a ConnectionChecker, student and teacher login controllers and a
            // LoginAccessController. It also takes a LoginAccessMode, a user type manager, a sync
            // profile manager and a play session manager.
            new TalreLin.AccountServices.Login.LoginAccessControllerMultiplexer((VALROVIA.Persistence.IFullDataStorage)new VALROVIA.Persistence.FileBaseDataStorage((VALROVIA.Persistence.IObjectFileStorer)new VALROVIA.Persistence.ObjectFileStorer((VALROVIA.Persistence.ISerializor<string>)null, (string)null, (bool)false)), (TalreLin.AccountServices.Installers.LoginAccessMode)null, (TalreLin.AccountServices.Login.IUserTypeManager)null, (TalreLin.AccountServices.Backend.IConnectionChecker) new TalreLin.AccountServices.Backend.ConnectionChecker((TalreLin.AccountServices.Backend.ConnectionChecker.Settings)new TalreLin.AccountServices.Backend.ConnectionChecker.Settings()), new TalreLin.AccountServices.Login.StudentLoginAccessController((Ralvania.Profiles.Synchronization.ISyncProfileManager)null,(TalreLin.AccountServices.UserSession.IUserPlaySessionManager) null, (VALROVIA.LoginAccess.ILoginAccessController)null, (TalreLin.AccountServices.TeacherAccess.TeacherMode)null, (VALROVIA.Glocalization.LocaleManager)null, (TalreLin.AccountServices.Storage.DataStorageManager)null), new TalreLin.AccountServices.Login.TeacherLoginAccessController((VALROVIA.LoginAccess.ILoginAccessController)null, (Ralvania.Profiles.Synchronization.ISyncProfileManager)null, (TalreLin.AccountServices.TeacherAccess.TeacherMode)null, (TalreLin.AccountServices.UserSession.IUserPlaySessionManager)null, (TalreLin.AccountServices.Storage.DataStorageManager)null), (VALROVIA.LoginAccess.ILoginAccessController) new VALROVIA.LoginAccess.LoginAccessController((VALROVIA.Backend.OAuth.IOAuthManager)null, (VALROVIA.Backend.UserBackend.IUserService<VALROVIA.Backend.UserBackend.IUserInfo>)null, (VALROVIA.Persistence.IFullDataStorage)null, (VALROVIA.LoginAccess.LoginAccessController.Settings)null), (Ralvania.Profiles.Synchronization.ISyncProfileManager)null, (TalreLin.AccountServices.UserSession.IUserPlaySessionManager)null);


            // Two analytics implementations, debug log and Amplitude, both parameterless.
            new TalreLin.Analytics.DebugLogAnalytics();
            new TalreLin.Analytics.AmplitudeAnalytics();

            // Claim service, followed by its stub over the shared testing stubs.
            new VALROVIA.Backend.UserBackend.ClaimService((string)null,(VALROVIA.Persistence.ISerializor<string>) null);
            new VALROVIA.Backend.UserBackend.ClaimServiceStub((VALROVIA.Backend.UserBackend.Testing.IBackendStub)new VALROVIA.Backend.UserBackend.Testing.BackendStub(), (VALROVIA.Backend.UserBackend.Testing.IAuthenticatorStub)new VALROVIA.Backend.UserBackend.Testing.AuthenticatorStub((bool)true),                                           (VALROVIA.Backend.UserBackend.Testing.INetworkStub)new VALROVIA.Backend.UserBackend.Testing.NetworkStub());
        
            // DiagnosticsReporter with the generic folder report builder, each given its own
            // nested Settings.
            new TalreLin.Diagnostics.Reports.DiagnosticsReporter(new TalreLin.Diagnostics.Reports.DiagnosticsReporter.Settings(), (TalreLin.Diagnostics.Reports.IDiagnosticReportBuilder)new TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder(new TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder.Settings()));

            // The account services' DiagnosticsFolderReportBuilder is a separate type from the one
            // above, though it reuses that type's Settings. Its UserTypeManager gets enum value 2
            // cast to UserType, and its session manager is a ProfileSessionManagerStub.
            new TalreLin.AccountServices.Diagnostics.DiagnosticsFolderReportBuilder(new TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder.Settings(),(VALROVIA.LoginAccess.ILoginAccessController) null, (TalreLin.AccountServices.Login.IUserTypeManager)new TalreLin.AccountServices.Login.UserTypeManager((VALROVIA.Persistence.IFullDataStorage)null, (System.Collections.Generic.IEnumerable<TalreLin.AccountServices.Login.IUserTypeObserver>)null, (TalreLin.AccountServices.Login.Controllers.UserType)(TalreLin.AccountServices.Login.Controllers.UserType)2), (Ralvania.Profiles.Session.IProfileSessionManager)new Ralvania.Profiles.Session.ProfileSessionManagerStub((Ralvania.Profiles.IProfileManager)null));
            
            // File logger and, next, its Zenject installer, both taking FileLogger.Settings.
            new TalreLin.Diagnostics.Logs.FileLogger((TalreLin.Diagnostics.Logs.FileLogger.Settings)null);
            new TalreLin.Diagnostics.Logs.Zenject.FileLoggerInstaller((TalreLin.Diagnostics.Logs.FileLogger.Settings)null);

            // Application logger from the Zenject logs namespace, taking appenders and
            // ApplicationLogger.Settings, followed by its installer.
            new TalreLin.Diagnostics.Logs.Zenject.ApplicationLogger((System.Collections.Generic.IEnumerable<TalreLin.Diagnostics.Logs.ILogAppender>)null, (TalreLin.Diagnostics.Logs.ApplicationLogger.Settings)null);
            new TalreLin.Diagnostics.Logs.Zenject.ApplicationLoggerInstaller((TalreLin.Diagnostics.Logs.ApplicationLogger.Settings)null);
        }        
    }
}
