/*
 * Manages storages keyed by string id: callers set enabled and dirty flags, persist changes, fetch
 * a storage and observe change and persist events.
 */
using System;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Storage
{
    public interface IDataStorageManager
    {
        void SetEnabled(string id, bool enabled);
        void SetDirty(string id, bool dirty);
        void PersistChanges();

        IFullDataStorage Get(string id);

        event Action<string, IFullDataStorage> onDataModelChanged;
        event Action<string, IFullDataStorage> onDataModelPersisted;
    }
}
