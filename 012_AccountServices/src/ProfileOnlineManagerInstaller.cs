/*
 * Configures the online profile stack. A capacity-limited ProfileManager is reachable only through
 * SyncProfileManager, cloud storage services are chosen by the stub and backend settings, and each
 * profile gets synchronizers and triggers plus a command-based session. InstallProfileManager
 * calls the synchronization setup, which in turn installs the triggers, so overriding either
 * virtual method changes everything after it. WhenInjectedInto keeps plain values such as strings
 * and ints visible to one consumer only. Debug settings swap in short trigger thresholds and turn
 * on synchronizer debug output.
 */
using Ralvania.CloudStorage;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Synchronization;
using TalreLin.AccountServices.Profiles.Synchronization.CloudStorage;
using TalreLin.AccountServices.Profiles.Synchronization.Triggers;
using TalreLin.AccountServices.Profiles.Synchronization.State;
using UnityEngine;
using Zenject;
using TalreLin.AccountServices.Profiles.UI;
using TalreLin.AccountServices.Profiles.Session;
using System;
using Ralvania.CloudStorage.Stubs;
using Ralvania.CloudStorage.SasProvider;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create ProfileOnlineManagerInstaller", fileName = "ProfileOnlineManagerInstaller")]
    public class ProfileOnlineManagerInstaller : ProfileManagerScriptableInstaller
    {
        /// <summary>
        /// Only its presence and useStubs are read; when it is absent, real backend services are
        /// bound.
        /// </summary>
        [Inject(Optional = true)]
        private BackendScriptableInstaller.Settings testSettings;

        [Inject(Optional = true), SerializeField]
        private Settings settings;

        [Inject(Optional = true), SerializeField]
        private DebugSettings debugSettings;

        [SerializeField]
        private SynchronizeOnResumeTrigger.Settings syncOnResumeTriggerSettings;

        [SerializeField]
        private ProfileSyncStorageOnResume.Settings syncStorageOnResumeTriggerSettings;

        /// <summary>
        /// Feeds the debug flag of each CloudStorageSynchronizer.Settings built below.
        /// </summary>
        public bool Debug => debugSettings.debug;

        protected override void InstallProfileManager()
        {
            // The WhenInjectedInto condition limits this ProfileManager, sized by profileCapacity,
            // to SyncProfileManager; no other IProfileManager request is served by it.
            Container.Bind<IProfileManager>().FromInstance(new ProfileManager(settings.profileCapacity)).WhenInjectedInto<SyncProfileManager>();
            Container.BindInterfacesAndSelfTo<ProfileManagerStorer>().AsSingle();
            Container.BindInterfacesTo<ProfileUserService>().AsSingle();
            Container.BindInterfacesTo<SyncProfileManager>().AsSingle();
            InstallProfileSynchronization();
        }

        protected virtual void InstallProfileSynchronization()
        {
            // FromMethod without a scope is transient, so each resolution builds new settings with
            // its own random debug color: a random hue, saturation 0.7 and value 1.
            Container.Bind<Ralvania.Synchronization.CloudStorageSynchronizer.Settings>()
                .FromMethod(context => 
                    new Ralvania.Synchronization.CloudStorageSynchronizer.Settings
                    {
                        tooManyRequestsPauseDuration = 5000,
                        backendIssuePauseDuration = 15000,
                        debug = Debug,
                        debugColor = UnityEngine.Random.ColorHSV(0f, 1f, .7f, .7f, 1f, 1f)
                    });
            
            // Stubs need both a bound BackendScriptableInstaller.Settings and its useStubs flag;
            // otherwise backendVersion decides.
            if (testSettings != null && testSettings.useStubs)
            {
                // The string is bound only for the stub's injection, and no other consumer sees
                // it.
                Container.BindInstance("0").WhenInjectedInto<AuthenticableCloudStorageServiceStub>();
                Container.BindInterfacesAndSelfTo<CloudStorageStub>().AsSingle();
                Container.BindInterfacesAndSelfTo<AuthenticableCloudStorageServiceStub>().AsTransient();
            }
            else
            {
                // Sas and any unlisted value fall into the same branch; the serialized default is
                // FrontEndProxy.
                switch (settings.backendVersion)
                {
                    case BackendVersion.FrontEndProxy:
                        // The endpoint string reaches only the proxy service, which keeps it apart
                        // from other string injections.
                        Container.BindInstance("https://profiles-backend.example")
                            .WhenInjectedInto<AuthenticableCloudStorageFrontEndProxyService>();
                        Container.BindInterfacesAndSelfTo<AuthenticableCloudStorageFrontEndProxyService>().AsTransient();
                        break;

                    case BackendVersion.Sas:
                    default:
                        // One blob storage service for this container, while the SAS services
                        // below are transient and built fresh on each resolution.
                        Container.Bind<IBlobStorageService>().To<BlobStorageService>().AsSingle();
                        Container.BindInstance("https://profiles-backend.example").WhenInjectedInto<AuthenticableSasProviderService>();
                        // Like the string above, this int is bound only for
                        // AuthenticableSasProviderService.
                        Container.BindInstance(20).WhenInjectedInto<AuthenticableSasProviderService>();
                        Container.BindInterfacesTo<AuthenticableSasProviderService>().AsTransient();
                        Container.BindInterfacesTo<AuthenticableCloudStorageSasService>().AsTransient();
                        break;
                    
                }
            }
      
            // An earlier installer may supply its own path provider; this default is bound only
            // when none exists.
            if (!Container.HasBinding<IProfileCloudResourcePathProvider>())
                Container.BindInterfacesTo<ApplicationBundleIdentifierCloudResourcePathProvider>().AsSingle();
            
			// Factory that turns a profile into its own cloud storage service with a refreshable
			// token.
			Container.BindIFactory<IProfile, ICloudStorageServiceWithRefreshableToken>()
                .To<ProfileCloudStorageService>();

            // Profile Synchronizers
            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>()
                .To<Profiles.Synchronization.ProfileStateCloudSynchronizer>().WhenInjectedInto<ProfileSynchronizer>();

            // This binding and its neighbours share one contract restricted to
            // ProfileSynchronizer, so that class can receive the state, metadata and user backend
            // synchronizer factories together.
            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>()
                .To<ProfileMetadataCloudSynchronizer>().WhenInjectedInto<ProfileSynchronizer>();

            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>()
                .To<ProfileUserBackendSynchronizer>().WhenInjectedInto<ProfileSynchronizer>();

            // ProfileSynchronizer's own factory is visible only to ProfileSynchronizerManager.
            // This makes a chain from the manager to a per-profile synchronizer and then to the
            // three specialised ones.
            Container.BindIFactory<IProfile, ISynchronizer<IProfile>>()
                .To<ProfileSynchronizer>().WhenInjectedInto<ProfileSynchronizerManager>();

           
			Container.BindInterfacesTo<ProfileSynchronizerManager>().AsSingle();

          

           
            InstallSynchronizationTriggers();

        }

        /// <summary>
        /// With debug on, both resume triggers get a threshold of 5 instead of the serialized
        /// settings.
        /// </summary>
        protected virtual void InstallSynchronizationTriggers()
        {

            //ProfileStateCloudSynchronizer triggers
            Container.Bind<ProfileSyncStorageOnResume.Settings>()
                .FromInstance(!debugSettings.debug ? syncStorageOnResumeTriggerSettings : new ProfileSyncStorageOnResume.Settings() { inactivityTimeBeforeTrigger = 5} )
                .WhenInjectedInto<ProfileSyncStorageOnResume>();
			// Two triggers drive the state synchronizer: state changes and resuming after
			// inactivity.
			Container.Bind<ISynchronizationTrigger>().To<ProfileSyncStorageOnStateChanged>().AsTransient().WhenInjectedInto<Profiles.Synchronization.ProfileStateCloudSynchronizer>();
            Container.Bind<ISynchronizationTrigger>().To<ProfileSyncStorageOnResume>().AsTransient().WhenInjectedInto<Profiles.Synchronization.ProfileStateCloudSynchronizer>();

            //ProfileMetadataCloudSynchronizer triggers
            Container.Bind<SynchronizeOnResumeTrigger.Settings>()
                .FromInstance(!debugSettings.debug ? syncOnResumeTriggerSettings: new SynchronizeOnResumeTrigger.Settings(){ intervalThreshold = 5})
                .WhenInjectedInto<SynchronizeOnResumeTrigger>();
            
            // Transient, so the user backend and metadata synchronizers each get their own resume
            // trigger instance.
            Container.Bind<ISynchronizationTrigger>().To<SynchronizeOnResumeTrigger>().AsTransient().WhenInjectedInto<ProfileUserBackendSynchronizer>();
            Container.Bind<ISynchronizationTrigger>().To<SynchronizeOnResumeTrigger>().AsTransient().WhenInjectedInto<ProfileMetadataCloudSynchronizer>();
        }

		protected override void InstallProfileSessionManager()
		{
			// Leaves an existing session manager binding in place instead of adding a second one.
			if (Container.HasBinding<IProfileSessionManager>()) 
				return;

			Container.BindInterfacesTo<ProfileSessionCommandManager>().AsSingle();
			// Each profile gets its session from this factory.
			Container.BindIFactory<IProfile, IProfileSession>().To<ProfileSessionCommandManager.Session>();
		}

        [Serializable]
        public class DebugSettings
        {
            public bool debug;
        }

        [Serializable]
        public class Settings
        {
            public BackendVersion backendVersion = BackendVersion.FrontEndProxy;
            /// <summary>
            /// Passed to the ProfileManager constructor in InstallProfileManager.
            /// </summary>
            public int profileCapacity = 20;
        }
        
        public enum BackendVersion
        {
            FrontEndProxy,
            Sas
        }
    }
}
