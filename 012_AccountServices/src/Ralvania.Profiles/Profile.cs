/*
 * A Unity-serializable profile. Id and nickname are serialized fields, while metadata lives in a
 * dictionary at runtime and is mirrored into a list of key/value entries, because Unity's
 * serializer does not serialize dictionaries. OnBeforeSerialize rebuilds the list from the
 * dictionary, and OnAfterDeserialize rebuilds the dictionary from the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ralvania.Profiles
{
    [Serializable]
    public class Profile : IProfile, ISerializationCallbackReceiver
    {
        [Serializable]
        public class MetadataEntry
        {
            public string key;
            public string value;
        }

        [SerializeField]
        private string id = string.Empty;

        [SerializeField]
        private string nickname = string.Empty;

        [SerializeField]
        private List<MetadataEntry> metadata = new List<MetadataEntry>();

        private Dictionary<string, string> metadataMap = new Dictionary<string, string>();

        public Profile()
        {
        }

        public Profile(string id, string nickname)
        {
            this.id = id;
            this.nickname = nickname;
        }

        public string Id
        {
            get => id;
            set => id = value;
        }

        public string Nickname
        {
            get => nickname;
            set => nickname = value;
        }

        /// <summary>
        /// Created lazily when null, so reading Metadata never returns null.
        /// </summary>
        public IDictionary<string, string> Metadata => metadataMap ??= new Dictionary<string, string>();

        public void OnBeforeSerialize()
        {
            // A fresh list on each serialization, so entries removed from the dictionary don't
            // linger in the serialized list.
            metadata = new List<MetadataEntry>();
            foreach (var entry in Metadata)
            {
                metadata.Add(new MetadataEntry { key = entry.Key, value = entry.Value });
            }
        }

        public void OnAfterDeserialize()
        {
            metadataMap = new Dictionary<string, string>();
            if (metadata == null)
            {
                return;
            }

            foreach (var entry in metadata)
            {
                // Null entries and entries with a null key are skipped. A duplicate key keeps its
                // last value, e.g. entries [a=1, a=2] give a=2.
                if (entry?.key != null)
                {
                    metadataMap[entry.key] = entry.value;
                }
            }
        }

        public override string ToString()
        {
            return $"{nickname} ({id})";
        }
    }
}
