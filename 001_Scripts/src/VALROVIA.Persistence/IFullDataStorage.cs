/*
 * Adds object values, key listing, a change event and explicit Load and Save to the string
 * contract.
 */
using System;
using System.Collections.Generic;

namespace VALROVIA.Persistence
{
    public interface IFullDataStorage : IDataStorage
    {
        event Action<IFullDataStorage> onDataChanged;

        object Get(string key);

        T Get<T>(string key);

        void Set(string key, object value);

        IEnumerable<string> GetAllKeys();

        void Load();

        void Save();
    }
}
