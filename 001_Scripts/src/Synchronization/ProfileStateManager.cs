/*
 * Bridges a profile's local save file and cloud synchronization commits. Commit wraps a serialized
 * DataPersistenceObjectModel with metadata holding the app version, data generation and a computed
 * Progression, and orders commits so that newer ones sort first. ProfileStateManager caches the
 * current commit and builds it lazily from the profile file. It overwrites or deletes that file
 * when a commit is restored or reset. While the profile is playing, it turns each storage persist
 * event for that profile into a new commit pushed to subscribers. Factory creates one manager per
 * profile from that profile's session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreLin.AccountServices.Storage;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Profiles;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.BigNumbers.App.Synchronization
{
    public class ProfileStateManager : IProfileStateManager
    {
        /// <summary>
        /// Adapter over any ICommit that adds ordering based on its metadata; Data, Metadata and
        /// Equals pass through to the wrapped commit.
        /// </summary>
        public class Commit : ICommit
        {
            private const string progressionKey = "progression";
            
            private readonly ICommit commit;

            /// <summary>
            /// Arguments are evaluated left to right, so the metadata is computed from the same
            /// state right after it is serialized.
            /// </summary>
            public Commit(DataPersistenceObjectModel state) :
                this(new global::Ralvania.Synchronization.Commit(EncodingUtility.GetBytes(
                    // make sure the object is serialized synchronously to avoid possible local state changes
                    new JsonSerializor().Serialize(state)), GetMetadata(state)))
            {
            }

            public Commit(ICommit commit)
            {
                this.commit = commit;
            }
            
            public byte[] Data => commit.Data;

            public IDictionary<string, string> Metadata => commit.Metadata;

            public bool Equals(ICommit other) => commit.Equals(other);

            /// <summary>
            /// Reads data_generation; a commit without that key counts as -1, so it sorts after any
            /// commit that carries a version.
            /// </summary>
            private int Version => GetIntValueFromMetadata("data_generation", Metadata);

            private Progression Progression
            {
                get
                {
                    // Missing or non-JSON progression metadata yields an empty Progression instead
                    // of throwing; only a value starting with "{" is parsed.
                    if (!Metadata.TryGetValue(progressionKey, out var progressionStr))
                        progressionStr = string.Empty;

                    if(!progressionStr.StartsWith("{"))
                        return new Progression();

                    return JsonUtility.FromJson<Progression>(Metadata[progressionKey]);
                }
            }

            /// <summary>
            /// Sorts in descending order because the results are negated. For versions 5 and 3,
            /// 5.CompareTo(3) is 1 and is returned as -1, so the newer generation sorts first.
            /// Progression only breaks ties between equal generations.
            /// </summary>
            public int CompareTo(ICommit other)
            {
                var profileCommit = new Commit(other);
                var compareData = Version.CompareTo(profileCommit.Version);

                if (compareData != 0)
                    return compareData * -1;

                return Progression.CompareTo(profileCommit.Progression) * -1;
            }
            
            /// <summary>
            /// Status comes from the ProfileStatusManager entry in the state, or from a fresh
            /// StatusInfo when the entry is absent. data_format_int is fixed at 1, and progression
            /// holds the JSON of ProgressionCalculator's result that the Progression property later
            /// parses.
            /// </summary>
            private static IDictionary<string,string> GetMetadata(DataPersistenceObjectModel state)
            {
                var data = state.GetData();
                var status = data.ContainsKey(ProfileStatusManager.StorageKey)
                                    ? data[ProfileStatusManager.StorageKey] as ProfileStatusManager.StatusInfo
                                    : new ProfileStatusManager.StatusInfo();
                
                return new Dictionary<string, string>
                {
                    {"app_version", Application.version},
                    {"data_generation", status.version.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                    {"data_format_int", 1.ToString()},
                    {progressionKey, JsonUtility.ToJson(new ProgressionCalculator().Compute(state))}
                };
            }

            /// <summary>
            /// Parses with the invariant culture; an absent key gives -1, and a non-numeric value
            /// throws.
            /// </summary>
            private static int GetIntValueFromMetadata(string key, IDictionary<string, string> metadata) =>
                metadata.ContainsKey(key) ? int.Parse(metadata[key], System.Globalization.CultureInfo.InvariantCulture) : -1;
        }

        private readonly IProfileSession profileSession;
        private readonly IDataStorageManager dataStorageManager;
        private readonly ISerializor<string> serializer;
        /// <summary>
        /// Receives each commit passed to UpdateState; Subscribe ignores an observer that is
        /// already in the list.
        /// </summary>
        private readonly List<IObserver<ICommit>> observers = new List<IObserver<ICommit>>();
        
        /// <summary>
        /// Cached current commit; null means GetState must rebuild it from the save file.
        /// </summary>
        private Commit commit;

        public ProfileStateManager(IProfileSession profileSession, IDataStorageManager dataStorageManager, ISerializor<string> serializer)
        {
            this.profileSession = profileSession;
            this.dataStorageManager = dataStorageManager;
            this.serializer = serializer;
            
            // Subscribing in the constructor means each instance listens to persist events from
            // creation until Dispose.
            Initialize();
        }

        public void Initialize()
        {
            dataStorageManager.onDataModelPersisted += OnStateChanged;
        }

        public void Dispose()
        {
            dataStorageManager.onDataModelPersisted -= OnStateChanged;
        }

        public IDisposable Subscribe(IObserver<ICommit> observer)
        {
            if (!observers.Contains(observer))
                observers.Add(observer);
            
            return new Unsubscriber<ICommit>(observers, observer);
        }

        public ICommit GetState()
        {
            // Cached after the first call, so later changes to the file show up only after
            // UpdateState or SetState replaces the cache or a reset clears it.
            commit = commit ?? new Commit(GenerateStorageData());   
            return commit;
        }

        private DataPersistenceObjectModel GenerateStorageData()
        {
            var savePath = StorageUtility.GetProfileSavePath(profileSession.Profile.Id);

            DataPersistenceObjectModel data;

            // A missing file yields an empty model, so a profile that has never saved still
            // produces a commit.
            if (File.Exists(savePath))
                data = new ObjectFileStorer(serializer, savePath).LoadObject<DataPersistenceObjectModel>();
            else
                data = new DataPersistenceObjectModel();

            data.GetData();

            return data;
        }

        public void SetState(ICommit state)
        {
            var savePath = StorageUtility.GetProfileSavePath(profileSession.Profile.Id);
            
            // A null commit means reset: the cache is cleared and the profile file deleted, so the
            // next GetState builds from an empty model.
            if (state == null)
            {
                Debug.Log($"===> Profile {profileSession.Profile} State reset");

                commit = null;

                if (File.Exists(savePath))
                    File.Delete(savePath);
                
                return;
            }

            // Restoring while the profile is playing is rejected with an exception instead of
            // overwriting the file under the running session.
            if (profileSession.IsPlaying())
                throw new ProfileStateSynchronizationException(profileSession.Profile, "unable to restore commit during profile play session");

            if (profileSession.PlaySession != null && profileSession.IsPlaying())
            {
                // Saving is disabled during the sync since we have the newest version
                dataStorageManager.SetEnabled(profileSession.Profile.Id, false);
            }

            commit = new Commit(state);

            // Creates the data directory when needed, so the write also works on a device that has
            // never saved.
            new FileInfo(savePath).Directory.Create();
            
            // The commit's bytes are decoded back to text and written as-is, replacing the file
            // that GetState and the profile storage read.
            File.WriteAllText(savePath, EncodingUtility.GetString(state.Data));
            Debug.Log($"===> A version of the profile {profileSession.Profile} state was restored from cloud");
        }

        /// <summary>
        /// Replaces the cache with a wrapped copy but passes the original commit to the observers.
        /// </summary>
        public void UpdateState(ICommit commit)
        {
            this.commit = new Commit(commit);
            
            foreach (var observer in observers)
                observer.OnNext(commit);
        }

        /// <summary>
        /// Skips persist events from other storages by comparing the id with the session's profile
        /// id.
        /// </summary>
        private void OnStateChanged(string id, IFullDataStorage storage)
        {
            if (profileSession.Profile.Id != id)
                return;

            // Update data ony during profile session
            if (profileSession.IsPlaying())
            {
                // Copies every key from the persisted storage into a fresh model, so the commit
                // reflects the storage's full contents rather than the save file.
                var data = new DataPersistenceObjectModel();
                var stateData = data.GetData();

                foreach (var key in storage.GetAllKeys())
                {
                    stateData[key] = storage.Get(key);
                }
                
                UpdateState(new Commit(data));
            }
        }

        public class Factory : IFactory<IProfile, IProfileStateManager>
        {
            private readonly IProfileSessionManager profileSessionManager;
            private readonly IDataStorageManager dataStorageManager;
            private readonly ISerializor<string> serializer;
            
            public Factory(IProfileSessionManager profileSessionManager, IDataStorageManager dataStorageManager, ISerializor<string> serializer)
            {
                this.profileSessionManager = profileSessionManager;
                this.dataStorageManager = dataStorageManager;
                this.serializer = serializer;
            }

            /// <summary>
            /// Gets or creates the session for the profile, so each manager it creates checks that
            /// profile's play state.
            /// </summary>
            public IProfileStateManager Create(IProfile profile)
            {
                return new ProfileStateManager(profileSessionManager.GetOrCreate(profile), dataStorageManager, serializer);
            }
        }
    }
}
