using System;
using UnityEngine;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.Storage
{
    // The app context's DataStorageManager for the assets that are not installed in its container (the family app's
    // profile system): the app context injects it into this asset when it installs, which the first use brings about.
    [CreateAssetMenu(menuName = "TalreLin/AccountServices/DataStorageManagerScriptableProxy", fileName = "DataStorageManagerScriptableProxy")]
    public class DataStorageManagerScriptableProxy : ScriptableObject, IDataStorageManager
    {
        [Inject] private DataStorageManager dataStorageManager;

        private DataStorageManager Manager
        {
            get
            {
                if (dataStorageManager == null)
                {
                    ProjectContext.Instance.Container.Inject(this);
                }

                return dataStorageManager;
            }
        }

        public void SetEnabled(string id, bool enabled)
        {
            Manager.SetEnabled(id, enabled);
        }

        public void SetDirty(string id, bool dirty)
        {
            Manager.SetDirty(id, dirty);
        }

        public void PersistChanges()
        {
            Manager.PersistChanges();
        }

        public IFullDataStorage Get(string id)
        {
            return Manager.Get(id);
        }

        public event Action<string, IFullDataStorage> onDataModelChanged
        {
            add => Manager.onDataModelChanged += value;
            remove => Manager.onDataModelChanged -= value;
        }

        public event Action<string, IFullDataStorage> onDataModelPersisted
        {
            add => Manager.onDataModelPersisted += value;
            remove => Manager.onDataModelPersisted -= value;
        }
    }
}
