/*
 * Creates JSON file-backed data storage under the application's persistent data path, binds it and
 * loads it during installation. A missing directory or file only logs a warning and leaves the
 * storage as constructed. A parse failure is logged and installation continues. Any other I/O
 * error blocks the thread for 5000 ms and retries once, rethrowing if the retry also fails.
 */
using TalreLin.AccountServices.Installers;
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create StorageScriptableInstaller", fileName = "StorageScriptableInstaller")]
    public class StorageScriptableInstaller : StandaloneScriptableInstaller<IFullDataStorage>
    {
        [SerializeField]
        public string filePath;

        public override void InstallBindings()
        {
            JsonUtilitySerializor serializor = new JsonUtilitySerializor();

            // For example, a filePath of "profile.json" gives persistentDataPath +
            // "/profile.json".
            string fallbackStorePath = UnityEngine.Application.persistentDataPath + "/" + filePath;
            ObjectFileStorer objectFileStorer = new ObjectFileStorer(serializor, fallbackStorePath, false);
            objectFileStorer.GetPath(true);

            FileBaseDataStorage dataStorage = new FileBaseDataStorage(objectFileStorer);
            // Bound before loading, so the instance stays registered when the load below fails
            // softly.
            Container.BindInterfacesAndSelfTo<FileBaseDataStorage>().FromInstance(dataStorage);

            // The two not-found handlers must come before the IOException handler, since both
            // derive from IOException and would otherwise be caught there.
            try
            {
                dataStorage.Load();
            }
            catch (DirectoryNotFoundException)
            {
                Debug.LogWarning(string.Format("dataStorage directory does not exist {0}", dataStorage));

            }
            catch (FileNotFoundException)
            {
                Debug.LogWarning(string.Format("dataStorage file does not exist {0}", dataStorage));
            }
            catch (InvalidOperationException exception) // Json parsing failed
            {
                Debug.LogError(string.Format("Could not load dataStorage {0} \n {1} \n Reset model.", dataStorage, exception));
                Debug.LogException(exception);
            }
            catch (IOException exception)
            {
                Debug.LogError(string.Format("Could not load dataStorage {0} \n {1} \n Retry loading.", dataStorage, exception));
                
                // Blocks the installing thread for five seconds before the single retry.
                Thread.Sleep(5000);

                try
                {
                    dataStorage.Load();
                }
                catch (IOException e)
                {
                    Debug.LogError(string.Format("Could not load dataStorage {0} \n {1}", dataStorage, e));
                    throw e;
                }
            }
        }
    }
} // namespace
