/*
 * Configures the application-wide Zenject container from a ScriptableObject asset. InstallBindings
 * runs the PlayerPrefToFileMigrator, loads the shared app storage file if it exists, and binds
 * storage, serialization and the DataStorageManager. It then picks one service layer. A
 * TellaRelManager found in the scene switches the choice to Ralvania, but a ServiceLayerSelection
 * whose scene list contains the active scene overrides both that and the serialized default. The
 * chosen layer is bound as a singleton together with its lifecycle and the text, preference, touch
 * and speech services, so later contexts can resolve them by interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Storage;
using TalreLin.Analytics;
using TalreLin.BigNumbers.Localization;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Storage;
using TalreLin.BigNumbers.Utilities;
using TalreLin.SceneFieldUtility;
using TellaRel;
using Ralvania.Profiles.Session;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using VALROVIA.NumberSentenceToSpeech;
using VALROVIA.Persistence;
using Debug = UnityEngine.Debug;
using TalreLin.BigNumbers.App.Services.TalreLinAccount;
using TalreLin.BigNumbers.App.Services.TellaRel;

namespace TalreLin.BigNumbers.App
{
    [CreateAssetMenu(menuName = "TalreLin/BigNumbers/Create AppContextScriptableInstaller", fileName = "AppContextScriptableInstaller", order = 0)]
    public class AppContextScriptableInstaller : ScriptableObjectInstaller
    {
        /// <summary>
        /// Chooses which IAppContextServiceLayer implementation InstallBindings binds; a value
        /// outside the three cases makes the switch throw ArgumentOutOfRangeException.
        /// </summary>
        public enum ServiceLayer
        {
            TalreLin,
            Ralvania,
            Default
        }

        /// <summary>
        /// Serialized fallback layer; InstallBindings overwrites it when a TellaRelManager exists
        /// or a scene selection matches the active scene.
        /// </summary>
        [InjectOptional]
        [SerializeField]
        ServiceLayer serviceLayer;

        /// <summary>
        /// Checked in list order; the first entry listing the active scene decides the layer.
        /// </summary>
        [SerializeField]
        List<ServiceLayerSelection> serviceLayerSelections;

        [SerializeField]
        DataStorageManager.Settings settings;

        [SerializeField]
        DataStorageManagerScriptableProxy dataStorageManagerScriptableProxy;

        public override void InstallBindings()
        {
            Debug.Log("Application started");

            var playerPrefToFileMigrator = new PlayerPrefToFileMigrator();
            playerPrefToFileMigrator.TryMigrate();

            var tellaRelManager = FindObjectOfType<TellaRelManager>();

            // Unity's bool conversion is false for a missing or destroyed object, so only a live
            // TellaRelManager switches the default to Ralvania.
            if (tellaRelManager)
            {
                serviceLayer = ServiceLayer.Ralvania;
            }

            // Any product id containing "dev" in any letter case, compared through ToLower, binds
            // backend settings with isDev set; otherwise no Settings instance is bound here.
            if (BuildEnv.instance.GetBuildProductId().ToLower().Contains("dev"))
            {
                Container.BindInstance(new BackendScriptableInstaller.Settings() {isDev = true});
            }

            var serializer = new JsonSerializor();

            // Stored as JSON through JsonUtilitySerializor at data/app.json under the persistent
            // data path with id "app"; this is the same path the existence check below gets from
            // StorageUtility.GetAppSavePath.
            var appFileStorage = new FileBaseStorageWithId(
                    new ObjectFileStorer(
                        new JsonUtilitySerializor(),
                        Path.Combine(Application.persistentDataPath, "data", "app.json")
                    ),
                    "app"
                );

            // Load runs only when the file already exists, so a first launch starts with empty app
            // storage.
            if (File.Exists(Synchronization.StorageUtility.GetAppSavePath()))
                appFileStorage.Load();

            Container.BindInterfacesTo<FileBaseStorageWithId>().FromInstance(appFileStorage);
            Container.Bind<ISerializor<string>>().FromInstance(serializer);


            Container.BindInterfacesAndSelfTo<DataStorageManager>()
                .AsSingle()
                .WithArguments(settings);


            var activeScene = SceneManager.GetActiveScene();

            // FirstOrDefault returns null when no selection lists the active scene, and the
            // null-conditional then keeps the serviceLayer chosen so far.
            var match = serviceLayerSelections.FirstOrDefault(selection => selection.IsSelected(activeScene));

            serviceLayer = match?.serviceLayer ?? serviceLayer;

            switch (serviceLayer)
            {
                case ServiceLayer.TalreLin:
                    Container.BindInterfacesTo<TalreLinAccountServiceLayer>().AsSingle();
                    break;
                case ServiceLayer.Ralvania:
                    // These bindings forward to objects owned by the TellaRelManager; IProfile
                    // uses FromMethod, so each resolution reads the session's current profile at
                    // that moment.
                    Container.Bind<IAnalytics>().FromInstance(tellaRelManager.Analytics);
                    Container.BindInstance(tellaRelManager);
                    Container.BindInterfacesTo<ProfileSessionManager>()
                        .FromInstance(tellaRelManager.ProfileSessionManager);
                    Container.Bind<Ralvania.Profiles.IProfile>().FromMethod(_ => tellaRelManager.ProfileSessionManager.GetCurrent().Profile);

                    Container.BindInterfacesTo<TellaRelServiceLayer>().AsSingle();
                    break;
                case ServiceLayer.Default:
                    Container.BindInterfacesTo<DefaultServiceLayer>().AsSingle();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The lifecycle publishes the bound layer to AppContextLayerHelper on Initialize and
            // clears it on Dispose; ProfileContextManager.AppContextService reads it there.
            Container.BindInterfacesTo<AppContextServiceLayerLifecycle>().AsSingle();

            // The proxy asset is not created by the container, so it is queued to receive its
            // injections when the container resolves queued objects.
            Container.QueueForInject(dataStorageManagerScriptableProxy);

            Container.BindInterfacesAndSelfTo<TextManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<AppPrefManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<TouchableManager>().AsSingle();

            // The speech player is built by hand around the sound bridge and then bound as that
            // single instance under its interfaces and concrete type.
            var numberSentenceToSpeechSoundMgrBridge = new NumberSenteceToSpeechSoundMgrBridge();

            var newNumberSentenceToSpeechPlayer = new NumberSentenceToSpeechPlayer(
                numberSentenceToSpeechSoundMgrBridge
            );

            Container.BindInterfacesAndSelfTo<NumberSentenceToSpeechPlayer>().FromInstance(newNumberSentenceToSpeechPlayer);
        }


        [Serializable]
        public class ServiceLayerSelection
        {
            public List<SceneField> scenes;
            public ServiceLayer serviceLayer;

            /// <summary>
            /// True when any listed scene's name equals the active scene's name; an empty list
            /// never matches.
            /// </summary>
            public bool IsSelected(Scene activeScene)
            {
                return scenes.Any(scene => scene.SceneName == activeScene.name);
            }
        }
    }
}
