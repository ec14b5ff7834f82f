/*
 * Values go under prefix + key. The names of all keys set through this class are kept as one
 * newline-joined string under the bare prefix. SetString and DeleteKey rewrite that list only when
 * it changes, and DeleteAll reads it to remove each prefixed value before removing the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VALROVIA.Persistence
{
    // Key-value data in PlayerPrefs under a key prefix. PlayerPrefs cannot list keys, so the prefix's keys are listed
    // under the prefix itself, for DeleteAll.
    public class DataPersistence : IDataStorage
    {
        /// <summary>
        /// Key names must not contain this character, or they split into several names when the
        /// list is read.
        /// </summary>
        private const char keySeparator = '\n';

        private readonly string prefix;

        public DataPersistence(string prefix)
        {
            this.prefix = prefix;
        }

        private string KeysKey => prefix;

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(prefix + key);
        }

        public string GetString(string key, string defaultValue = "")
        {
            return PlayerPrefs.GetString(prefix + key, defaultValue);
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(prefix + key, value);

            var keys = GetKeys();
            // HashSet.Add is false for a key already listed, so repeated sets of one key write
            // only the value.
            if (keys.Add(key))
                SetKeys(keys);
        }

        public void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(prefix + key);

            var keys = GetKeys();
            if (keys.Remove(key))
                SetKeys(keys);
        }

        public void DeleteAll()
        {
            foreach (var key in GetKeys())
                PlayerPrefs.DeleteKey(prefix + key);

            PlayerPrefs.DeleteKey(KeysKey);
        }

        private HashSet<string> GetKeys()
        {
            // An empty list string splits into one empty piece, which the filter drops.
            return new HashSet<string>(PlayerPrefs.GetString(KeysKey, string.Empty)
                .Split(keySeparator)
                .Where(key => key.Length > 0));
        }

        private void SetKeys(HashSet<string> keys)
        {
            PlayerPrefs.SetString(KeysKey, string.Join(keySeparator.ToString(), keys));
        }
    }
}
