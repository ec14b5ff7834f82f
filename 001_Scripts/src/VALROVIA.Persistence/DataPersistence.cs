using System;

namespace VALROVIA.Persistence
{
    public class DataPersistence : IDataStorage
    {
        private readonly string prefix;

        public DataPersistence(string prefix)
        {
            this.prefix = prefix;
        }

        public bool HasKey(string key) => throw new NotImplementedException();

        public string GetString(string key, string defaultValue = "") => throw new NotImplementedException();

        public void SetString(string key, string value) => throw new NotImplementedException();

        public void DeleteKey(string key) => throw new NotImplementedException();

        public void DeleteAll() => throw new NotImplementedException();
    }
}
