/*
 * Tracks storages by id, each with a dirty flag and a saving switch. A storage's onDataChanged
 * marks its entry dirty and raises onDataModelChanged. Persist saves only entries that are dirty
 * and enabled, then clears the flag and raises onDataModelPersisted. Removing a storage or
 * disposing the manager persists first and then unsubscribes, so storages no longer tracked stop
 * marking anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Storage
{
    /// <summary>
    /// Keeps the app's data storages by id (the app's own, one per profile played). Their changes stay in memory
    /// until <see cref="PersistChanges"/> writes the changed ones, unless saving is disabled for one.
    /// </summary>
    public class DataStorageManager : IDataStorageManager, IDisposable
    {
        [Serializable]
        public class Settings
        {
        }

        private class Entry
        {
            public IFullDataStorage storage;
            /// <summary>
            /// False keeps a dirty entry from saving; it stays dirty, so the first persist after
            /// re-enabling saves it.
            /// </summary>
            public bool enabled = true;
            public bool dirty;
        }

        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

        public event Action<string, IFullDataStorage> onDataModelChanged;
        public event Action<string, IFullDataStorage> onDataModelPersisted;

        public DataStorageManager(Settings settings, IEnumerable<IFullDataStorage> storages)
        {
            // Only FileBaseStorageWithId storages are taken, each under its own Id; other storages
            // and a null sequence add nothing.
            foreach (var storage in (storages ?? Enumerable.Empty<IFullDataStorage>()).OfType<FileBaseStorageWithId>())
            {
                Add(storage, storage.Id);
            }
        }

        public IFullDataStorage Get(string id)
        {
            return entries.TryGetValue(id, out var entry) ? entry.storage : null;
        }

        /// <summary>Loads the storage from its file (none yet is an empty storage) and keeps it under the id.</summary>
        public void InitializeAndAdd(IFullDataStorage storage, string id)
        {
            try
            {
                storage.Load();
            }
            catch (Exception exception) when (exception is FileNotFoundException || exception is DirectoryNotFoundException)
            {
                Debug.Log($"{nameof(DataStorageManager)}: {id} has no saved data yet");
            }

            Add(storage, id);
        }

        private void Add(IFullDataStorage storage, string id)
        {
            // Replacing an id unsubscribes the previous storage without persisting it, so its
            // unsaved changes are not written here.
            Remove(id);

            entries[id] = new Entry { storage = storage };
            storage.onDataChanged += OnDataChanged;
        }

        /// <summary>Writes the storage's last changes, then lets it go.</summary>
        public void Remove(IFullDataStorage storage)
        {
            var id = IdOf(storage);
            if (id == null)
                return;

            Persist(id, entries[id]);
            Remove(id);
        }

        private void Remove(string id)
        {
            if (!entries.TryGetValue(id, out var entry))
                return;

            entry.storage.onDataChanged -= OnDataChanged;
            entries.Remove(id);
        }

        public void SetEnabled(string id, bool enabled)
        {
            if (entries.TryGetValue(id, out var entry))
                entry.enabled = enabled;
        }

        public void SetDirty(string id, bool dirty)
        {
            if (entries.TryGetValue(id, out var entry))
                entry.dirty = dirty;
        }

        public void PersistChanges()
        {
            // Loops over a snapshot, so onDataModelPersisted handlers can add or remove storages
            // during the loop.
            foreach (var pair in entries.ToList())
            {
                Persist(pair.Key, pair.Value);
            }
        }

        private void Persist(string id, Entry entry)
        {
            // Example: a change sets dirty; after SetEnabled(id, false), PersistChanges skips the
            // entry; after SetEnabled(id, true), the next PersistChanges saves it and clears
            // dirty.
            if (!entry.dirty || !entry.enabled)
                return;

            entry.storage.Save();
            // Cleared only after Save returns, so a throwing Save leaves the entry dirty and
            // raises no event.
            entry.dirty = false;
            onDataModelPersisted?.Invoke(id, entry.storage);
        }

        private void OnDataChanged(IFullDataStorage storage)
        {
            var id = IdOf(storage);
            if (id == null)
                return;

            entries[id].dirty = true;
            onDataModelChanged?.Invoke(id, storage);
        }

        private string IdOf(IFullDataStorage storage)
        {
            // Linear search by reference; with no match the default pair's key is null, which
            // callers treat as an unknown storage.
            return entries.FirstOrDefault(pair => ReferenceEquals(pair.Value.storage, storage)).Key;
        }

        public void Dispose()
        {
            PersistChanges();

            foreach (var id in entries.Keys.ToList())
            {
                Remove(id);
            }
        }
    }
}
