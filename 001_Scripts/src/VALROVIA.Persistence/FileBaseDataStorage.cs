/*
 * Every read and write goes to the dictionary of the current model, and nothing reaches disk until
 * Save hands that model to the storer. Load replaces the model wholesale, dropping unsaved
 * changes, without raising onDataChanged. The event fires after Set, SetString, DeleteAll and any
 * DeleteKey that removed a key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace VALROVIA.Persistence
{
    // Key-value data kept in memory and written to one file by Save; Load reads the file back.
    public class FileBaseDataStorage : IFullDataStorage
    {
        private readonly IObjectFileStorer storer;

        /// <summary>
        /// Replaced by Load, so Data asks the model each time instead of caching the dictionary.
        /// </summary>
        private DataPersistenceObjectModel model = new DataPersistenceObjectModel();

        public FileBaseDataStorage(IObjectFileStorer storer)
        {
            this.storer = storer;
        }

        public event Action<IFullDataStorage> onDataChanged;

        private Dictionary<string, object> Data => model.GetData();

        public bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }

        public string GetString(string key, string defaultValue = "")
        {
            // Non-string values come back as invariant text, so a stored 0.5f gives "0.5"; a
            // missing key or a null value gives the default.
            return Data.TryGetValue(key, out var value) && value != null
                ? Convert.ToString(value, CultureInfo.InvariantCulture)
                : defaultValue;
        }

        public void SetString(string key, string value)
        {
            Set(key, value);
        }

        public void DeleteKey(string key)
        {
            if (Data.Remove(key))
                onDataChanged?.Invoke(this);
        }

        public void DeleteAll()
        {
            Data.Clear();
            onDataChanged?.Invoke(this);
        }

        public object Get(string key)
        {
            return Data.TryGetValue(key, out var value) ? value : null;
        }

        // Throws InvalidOperationException when the value held is not a T.
        public T Get<T>(string key)
        {
            var value = Get(key);

            switch (value)
            {
                case null:
                    return default;
                case T typed:
                    return typed;
                case JToken token:
                    return token.ToObject<T>();
                // Enums are IConvertible too, so they go to the next case. Numbers read back as
                // long or double convert here: 3L asked as int gives 3, and out-of-range values
                // throw OverflowException.
                case IConvertible _ when typeof(IConvertible).IsAssignableFrom(typeof(T)) && !typeof(T).IsEnum:
                    return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                // Builds the member from the integral value, so a stored 2 gives the member whose
                // value is 2.
                case IConvertible _ when typeof(T).IsEnum:
                    return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value, CultureInfo.InvariantCulture));
                default:
                    throw new InvalidOperationException($"{key} holds a {value.GetType().Name}, not a {typeof(T).Name}");
            }
        }

        public void Set(string key, object value)
        {
            Data[key] = value;
            onDataChanged?.Invoke(this);
        }

        public IEnumerable<string> GetAllKeys()
        {
            // A copy, so callers may change the data while looping over it.
            return Data.Keys.ToList();
        }

        public void Load()
        {
            // A null from the storer gives an empty model; if the storer throws, the old model
            // stays.
            model = storer.LoadObject<DataPersistenceObjectModel>() ?? new DataPersistenceObjectModel();
        }

        public void Save()
        {
            storer.SaveObject(model);
        }

        public override string ToString()
        {
            return $"{GetType().Name} {storer.GetPath()}";
        }
    }
}
