/*
 * Per-profile scene root that sets itself as the static Instance and wires profile-scoped storage
 * and services after Zenject has injected its fields. Awake creates file-backed storage named by
 * the profile id and registers it with the DataStorageManager; OnDestroy removes it again. Awake
 * then builds the store, rate-app, status and analytics objects, loads the speech catalog and asks
 * the active service layer to initialize the language. FixedUpdate forwards to the status manager,
 * and application pause forwards to analytics.
 */
using System.IO;
using com.talrelin.store;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Storage;
using TalreLin.Analytics;
using TalreLin.BigNumbers.Analytics;
using TalreLin.BigNumbers.Localization;
using TalreLin.BigNumbers.Profiles;
using TalreLin.BigNumbers.Utilities;
using TalreLin.Zenject.SceneContextHierarchy;
using Ralvania.Profiles;
using Ralvania.Profiles.Models;
using UnityEngine;
using VALROVIA.NumberSentenceToSpeech;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.BigNumbers.App
{
    public class ProfileContextManager : MonoBehaviour
    {
        public AnalyticsMgr m_AnalyticsMgr;

        public RateApp rateApp;

        IStoreService storeService;
        IAppConfigService appConfigService;

        [Inject] private IProfile profile;

        [Inject]  private DataStorageManager dataStorageManager;

        [Inject]  private ISerializor<string> dataSerializer;
        
        [Inject]
        private AppPrefManager appPrefManager;
        
        [Inject]
        private TextManager textManager;
        
        [Inject]
        private NumberSentenceToSpeechPlayer numberSentenceToSpeechPlayer;

        public static ProfileContextManager Instance { get; private set; }
        
        /// <summary>
        /// Reads the layer that AppContextServiceLayerLifecycle stores; it is null before that
        /// lifecycle initializes and after it is disposed.
        /// </summary>
        public static IAppContextServiceLayer AppContextService => AppContextLayerHelper.implementation;
        
        public TextManager TextManager => textManager;
        
        public NumberSentenceToSpeechPlayer NumberSentenceToSpeechPlayer => numberSentenceToSpeechPlayer;
        
        public AppPrefManager AppPrefManager => appPrefManager;
        
        public IFullDataStorage AppStorage { get; private set; }
        public IFullDataStorage ProfileStorage { get; private set; }
        public ProfileStatusManager ProfileStatusManager { get; private set; }
        public IProfile Profile => profile;

        /// <summary>
        /// Because this is async void, the awaits below finish after Awake returns, so other
        /// components may see Instance and the storages before the speech catalog and language are
        /// ready, and exceptions after the first await reach no caller.
        /// </summary>
        private async void Awake()
        {
            Instance = this;

            AppStorage = dataStorageManager.Get("app");

            // Same path as StorageUtility.GetProfileSavePath, so ProfileStateManager reads,
            // overwrites and deletes the file this storage uses.
            var profileSavePath = Path.Combine(Application.persistentDataPath, "data", "profile_" + Profile.Id + ".json");
                
            var fileStorage = new FileBaseStorageWithId(
                    new ObjectFileStorer(dataSerializer,profileSavePath),
                    Profile.Id
                );

            // Registered under the profile id; OnDestroy removes this same storage object.
            dataStorageManager.InitializeAndAdd(fileStorage, Profile.Id);
            ProfileStorage = fileStorage;
            
            storeService = new StoreService();
            appConfigService = new AppConfigService();

            rateApp = new RateApp(storeService, appConfigService);

            ProfileStatusManager = new ProfileStatusManager(ProfileStorage);
            ProfileStatusManager.Load();

            m_AnalyticsMgr = new AnalyticsMgr();
            
            var loader = new NumberSenteceToSpeechCatalogLoader();

            await loader.LoadNumberSentenceToSpeechAddressablesCatalog();

            await AppContextService.InitializeLanguage();
        }

        private void OnDestroy()
        {
            dataStorageManager.Remove(ProfileStorage);
        }

        private void FixedUpdate()
        {
            ProfileStatusManager.FixedUpdate();
        }

        /// <summary>
        /// The null check covers a pause that arrives before Awake has created the analytics
        /// manager.
        /// </summary>
        void OnApplicationPause(bool _IsOnPause)
        {
            if (m_AnalyticsMgr == null)
                return;
            
            if (_IsOnPause)
                m_AnalyticsMgr.Pause();
            else
                m_AnalyticsMgr.UnPause();
        }
    }
}
