/*
 * Wires the profile system into a TellaRelManager. Install stores the given dependencies, assigns
 * the profile manager, session manager, cloud storage resolver, synchronizer manager and state
 * manager factory, then sets up a storer that persists the profile manager under a storage key.
 * Most Resolve methods cache their result in a field, so one profile manager, profile service,
 * synchronizer manager and cloud storage service are shared by every consumer. The backend
 * environment picks real or stub services, and SyncMode picks three composed synchronizers or a
 * local stub. Subclasses supply the state manager factory and may override trigger hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.Commands;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Stubs;
using TellaRel;
using Ralvania.Profiles;
using Ralvania.Profiles.Service;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Storage;
using Ralvania.Profiles.Synchronization;
using Ralvania.Profiles.Synchronization.Metadata;
using Ralvania.Profiles.Synchronization.Service;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UnityEngine;
using VALROVIA.Persistence;
using Login = TellaRel.Login;
using Backend = TellaRel.Backend;

namespace TellaRel.Profiles {
    [CreateAssetMenu(fileName = "ProfileSystemInstaller", menuName = "Ralvania/ProfileSystemInstaller")]
    public abstract class ProfileSystemInstaller : ScriptableObject {
        /// <summary>
        /// Synchronized builds profile service, cloud metadata and cloud state synchronizers; Local
        /// uses a stub synchronizer factory.
        /// </summary>
        public enum SyncMode {
            Synchronized,
            Local
        }

        [SerializeField]
        private SyncMode syncMode;

        public SyncMode SynchronizationMode {
            get => syncMode;
            set => syncMode = value;
        }

        [SerializeField]
        private bool syncDebugEnabled;

        /// <summary>
        /// Passed to ProfileManager as its capacity when the profile manager is first resolved.
        /// </summary>
        [SerializeField]
        private int capacity = 10;

        /// <summary>
        /// The same key is read for the initial state and given to the ProfileManagerStorer.
        /// </summary>
        [SerializeField]
        private string profileManagerStorageKey = "Profiles";

        [SerializeField]
        private string cloudStorageProduction;

        [SerializeField]
        private string cloudStorageDev;

        [SerializeField]
        private string cloudStorageStaging;

        [SerializeField]
        private CommandScriptableObject startProfile;

        [SerializeField]
        private CommandScriptableObject quitProfile;

        [SerializeField]
        private CommandScriptableObject reloadProfile;

        [SerializeField]
        private CommandScriptableObject tearDownProfile;

        /// <summary>
        /// Within this class these stubs back only the stub cloud storage service used when the
        /// backend environment is stub.
        /// </summary>
        protected ICloudStorageStub StorageStub { get; } = new CloudStorageStub();
        protected INetworkStub NetworkStub { get; } = new NetworkStub(0.05f);

        protected TellaRelManager manager;
        protected IDataStorage storage;
        protected IUserIdProvider userIdProvider;
        protected Login.IAuthenticatorProvider authenticatorProvider;
        protected TellaRelProductSettings productSettings;
        protected Backend.BackendSettings backendSettings;
        protected ICloudStorageServiceWithRefreshableToken cloudStorageService;
        protected IProfileManager profileManager;
        protected IProfileService profileService;
        protected IProfileSessionManager profileSessionManager;
        protected ProfileSynchronizerManager profileSynchronizerManager;
        protected ProfileManagerStorer profileManagerStorer;
        protected ProfileManagerState initialState;

        /// <summary>
        /// The fields are set before any Resolve call because the cloud storage service reads
        /// manager and backendSettings. The sync profile manager is resolved first; that call also
        /// creates the cached profile manager, profile service and synchronizer manager, which the
        /// later steps reuse.
        /// </summary>
        public virtual void Install(TellaRelManager manager, IDataStorage storage, IUserIdProvider userIdProvider, Login.IAuthenticatorProvider authenticatorProvider, TellaRelProductSettings productSettings, Backend.BackendSettings backendSettings) {
            this.manager = manager;
            this.storage = storage;
            this.userIdProvider = userIdProvider;
            this.authenticatorProvider = authenticatorProvider;
            this.productSettings = productSettings;
            this.backendSettings = backendSettings;
            manager.ProfileManager = ResolveSyncProfileManager();
            manager.ProfileSessionManager = ResolveProfileSessionManager();
            manager.ResolveCloudStorageService = ResolveProfileCloudStorageService;
            manager.ProfileSynchronizerManager = ResolveProfileSynchronizerManager();
            manager.ProfileStateManagerFactory = ResolveProfileStateManagerFactory();
            // Initialize is called right after construction, and the storer is then handed to the
            // manager's Disposables so its lifetime follows the manager.
            profileManagerStorer = new ProfileManagerStorer(profileManagerStorageKey, manager.ProfileManager, manager.ProfileManager, storage);
            profileManagerStorer.Initialize();
            // profileService is already set here because ResolveSyncProfileManager called
            // ResolveProfileService.
            if (profileService is IDisposable disposable) manager.Disposables.Add(disposable);
            manager.Disposables.Add(profileManagerStorer);
        }


        /// <summary>
        /// Called from Install, from ResolveSyncProfileManager and for the state synchronizer
        /// factory; whether these calls share one factory is up to the subclass.
        /// </summary>
        protected abstract IFactory<IProfile, IProfileStateManager> ResolveProfileStateManagerFactory();

        protected virtual ProfileManagerState ResolveInitialState() {
            // Cached after the first call: if storage holds the key, its string is parsed as JSON,
            // otherwise an empty state is created. Only the stub profile service reads it, for its
            // starting profiles.
            return initialState = initialState ?? (storage.HasKey(profileManagerStorageKey) ? JsonUtility.FromJson<ProfileManagerState>(storage.GetString(profileManagerStorageKey, "")) : new ProfileManagerState());
        }

        protected virtual IProfileSessionManager ResolveProfileSessionManager() {
            // Shares the cached profile manager and passes the four command assets used to start,
            // quit, reload and tear down a profile.
            return this.profileSessionManager = profileSessionManager ?? new ProfileSessionManager(ResolveProfileManager(), this.startProfile, this.quitProfile, this.reloadProfile, this.tearDownProfile) { };
        }

        protected virtual IProfileService ResolveProfileService() {
            // Every environment other than stub gets the backend service built from tracking
            // settings, the user data endpoint and the auth and user id providers; stub gets a
            // service seeded with the initial state's profiles.
            return this.profileService = this.profileService ?? (this.backendSettings.BackendEnvironment != BackendEnvironment.stub ? new ProfileServiceBackend(this.productSettings.XRalvaniaTracking, this.backendSettings.UserDataEndPoint, this.authenticatorProvider, this.userIdProvider) :
                (IProfileService) new ProfileServiceStub(ResolveInitialState().profiles, 1f));
        }

        protected virtual ISyncProfileManager ResolveSyncProfileManager() {
            // Not cached: each call makes a new SyncProfileManager, though the profile manager,
            // service and synchronizer manager come from cached resolvers. Install calls it once.
            return new SyncProfileManager(ResolveProfileStateManagerFactory(), ResolveProfileManager(), ResolveProfileService(), ResolveProfileSynchronizerManager());
        }

        protected virtual ProfileSynchronizerManager ResolveProfileSynchronizerManager() {
            return this.profileSynchronizerManager = this.profileSynchronizerManager ?? new ProfileSynchronizerManager(ResolveProfileSynchronizerFactory());
        }

        protected virtual IProfileManager ResolveProfileManager() {
            return this.profileManager = this.profileManager ?? new ProfileManager(capacity);
        }

        /// <summary>
        /// Assigned to the manager as a delegate, so it can run later on demand; the URL is
        /// recomputed on every call even when the cached service is returned.
        /// </summary>
        public virtual ICloudStorageServiceWithRefreshableToken ResolveProfileCloudStorageService() {
            var url = ResolveCloudStorageUrl();
            // Non-stub environments get a service bound to the manager's login access controller
            // and session; stub gets a refreshable stub over NetworkStub and StorageStub.
            return this.cloudStorageService = cloudStorageService ?? (this.backendSettings.BackendEnvironment != BackendEnvironment.stub
                ? (ICloudStorageServiceWithRefreshableToken) new TellaRel.Synchronization.CloudStorageService(manager.LoginAccessController, manager.Session, url)
                : new Ralvania.Synchronization.Stubs.CloudStorageServiceStubWithRefresh("authToken", NetworkStub, StorageStub));
        }

        protected virtual string ResolveCloudStorageUrl() {
            // Reads the environment from manager.BackendSettings rather than the backendSettings
            // field; qa shares the production URL, and an unlisted value throws
            // ArgumentOutOfRangeException.
            switch (manager.BackendSettings.BackendEnvironment) {
                case BackendEnvironment.production:
                case BackendEnvironment.qa:
                    return cloudStorageProduction;
                case BackendEnvironment.experimental:
                    return cloudStorageDev;
                case BackendEnvironment.stage:
                    return cloudStorageStaging;
                case BackendEnvironment.stub:
                    return "stubUrl";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected virtual IFactory<IProfile, ISynchronizer<IProfile>> ResolveProfileSynchronizerFactory() {
            // In Synchronized mode the three factories share the cached profile service and cloud
            // storage service, and each receives its triggers and settings through FuncFactory
            // wrappers whose lambdas read syncDebugEnabled when they run.
            switch (SynchronizationMode) {
                case SyncMode.Synchronized: {
                    var profileSynchronizers = new List<IFactory<IProfile, ISynchronizer<IProfile>>> {
                        // Profile service
                        new ProfileServiceSynchronizerFactory
                            (ResolveProfileService(),
                             new FuncFactory<IEnumerable<ISynchronizationTrigger>>(ResolveProfileServiceSynchronizerTriggers),
                             new FuncFactory<SynchronizerBase.DebugSettings>(
                                                                             () => new SynchronizerBase.DebugSettings {enabled = this.syncDebugEnabled})),
                        // Cloud metadata
                        new ProfileDataSynchronizerFactory
                            (ResolveProfileCloudStorageService(),
                             new FuncFactory<IEnumerable<ISynchronizationTrigger>>
                                 (ResolveProfileDataSynchronizerTriggers),
                             new FuncFactory<CloudStorageSynchronizer.Settings>(() =>
                                                                                    new CloudStorageSynchronizer.Settings() {debug = this.syncDebugEnabled})),
                        // Cloud state
                        new ProfileStateSynchronizerFactory
                            (ResolveProfileCloudStorageService(),
                             new FuncFactory<IEnumerable<ISynchronizationTrigger>>
                                 (ResolveProfileStateSynchronizerTriggers),
                             ResolveProfileStateManagerFactory(),
                             new FuncFactory<CloudStorageSynchronizer.Settings>(() =>
                                                                                    new CloudStorageSynchronizer.Settings() {debug = this.syncDebugEnabled}))
                    };

                    // The composite gets its own trigger set from
                    // ResolveProfileSynchronizerTriggers, separate from the triggers given to each
                    // inner synchronizer.
                    return new TellaRel.Profiles.ProfileCompositeSynchronizerFactory(profileSynchronizers, ResolveProfileSynchronizerTriggers());
                }
                case SyncMode.Local: return new ProfileSynchronizerFactoryStub();
                default: throw new ArgumentOutOfRangeException();
            }
        }

        // Synchronizer triggers  
        protected virtual IEnumerable<ISynchronizationTrigger> ResolveEmptyTriggers() {
            // Every trigger hook below defaults to this empty set, so no synchronizer gets a
            // trigger unless a subclass overrides its hook.
            return Enumerable.Empty<ISynchronizationTrigger>();
        }

        protected virtual IEnumerable<ISynchronizationTrigger> ResolveProfileSynchronizerTriggers() {
            return ResolveEmptyTriggers();
        }

        protected virtual IEnumerable<ISynchronizationTrigger> ResolveProfileServiceSynchronizerTriggers() {
            return ResolveEmptyTriggers();
        }

        protected virtual IEnumerable<ISynchronizationTrigger> ResolveProfileDataSynchronizerTriggers() {
            return ResolveEmptyTriggers();
        }

        protected virtual IEnumerable<ISynchronizationTrigger> ResolveProfileStateSynchronizerTriggers() {
            return ResolveEmptyTriggers();
        }
    }
}
