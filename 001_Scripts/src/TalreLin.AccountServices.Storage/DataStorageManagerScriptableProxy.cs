using System;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Storage
{
    // The app context's DataStorageManager for the assets that are not installed in its container (the family app's
    // profile system): the app context injects it into this asset.
    [CreateAssetMenu(menuName = "TalreLin/AccountServices/DataStorageManagerScriptableProxy", fileName = "DataStorageManagerScriptableProxy")]
    public class DataStorageManagerScriptableProxy : ScriptableObject, IDataStorageManager
    {
        [Inject] private DataStorageManager dataStorageManager;

        public void SetEnabled(string id, bool enabled)
        {
            dataStorageManager.SetEnabled(id, enabled);
        }

        public void SetDirty(string id, bool dirty)
        {
            dataStorageManager.SetDirty(id, dirty);
        }

        public void PersistChanges()
        {
            dataStorageManager.PersistChanges();
        }

        public IFullDataStorage Get(string id)
        {
            return dataStorageManager.Get(id);
        }

        public event Action<string, IFullDataStorage> onDataModelChanged
        {
            add => dataStorageManager.onDataModelChanged += value;
            remove => dataStorageManager.onDataModelChanged -= value;
        }

        public event Action<string, IFullDataStorage> onDataModelPersisted
        {
            add => dataStorageManager.onDataModelPersisted += value;
            remove => dataStorageManager.onDataModelPersisted -= value;
        }
    }
}
