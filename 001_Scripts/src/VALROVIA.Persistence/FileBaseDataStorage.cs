using System;
using System.Collections.Generic;

namespace VALROVIA.Persistence
{
    public class FileBaseDataStorage : IFullDataStorage
    {
        private readonly IObjectFileStorer storer;

        public FileBaseDataStorage(IObjectFileStorer storer)
        {
            this.storer = storer;
        }

        public event Action<IFullDataStorage> onDataChanged;

        public bool HasKey(string key) => throw new NotImplementedException();

        public string GetString(string key, string defaultValue = "") => throw new NotImplementedException();

        public void SetString(string key, string value) => throw new NotImplementedException();

        public void DeleteKey(string key) => throw new NotImplementedException();

        public void DeleteAll() => throw new NotImplementedException();

        public object Get(string key) => throw new NotImplementedException();

        public T Get<T>(string key) => throw new NotImplementedException();

        public void Set(string key, object value) => throw new NotImplementedException();

        public IEnumerable<string> GetAllKeys() => throw new NotImplementedException();

        public void Load() => throw new NotImplementedException();

        public void Save() => throw new NotImplementedException();
    }
}
