/*
 * Holds one persisted StatusInfo record under the storage key "Status". The constructor loads it,
 * or starts a fresh one when the key is absent, and callers then change it through this class.
 * FixedUpdate adds play time in memory only; nothing reaches storage until Save or a changed
 * SetCurrentStageChoice.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Profiles {
    using Core;
    using VALROVIA.Persistence;
    public class ProfileStatusManager {
        public static string StorageKey = "Status";

        public class StatusInfo : PersistantData_Treasure {
            public StatusInfo() : base() { }
        }

        readonly IFullDataStorage storage;

        public StatusInfo Status { get; private set; }

        public ProfileStatusManager(IFullDataStorage storage) {
            this.storage = storage;
            Load();
        }

        public void FixedUpdate() {
            // Must be called once per physics step by the owner, since it adds Time.fixedDeltaTime
            // each call; the total stays unsaved until Save runs.
            Status.m_PlayerTotalTime += Time.fixedDeltaTime;
        }

        public void Load() {
            Status = storage.HasKey(StorageKey) ? this.storage.Get<StatusInfo>(StorageKey) : new StatusInfo();
        }

        public void Save() {
            this.storage.Set(StorageKey, Status);
        }

        /// <summary>
        /// Replaces the record with a fresh one whose version is one higher, e.g. 3 becomes 4,
        /// without writing it to storage.
        /// </summary>
        public void Reset() {
            int _version = Status.version + 1;
            Status = new StatusInfo { version = _version };
        }

        public void SetCurrentStageChoice(ScTreasure.StageChoice _value) {
            // Writes to storage only when the choice actually changes.
            if (Status.m_CurrentStageChoice == _value)
                return;

            Status.m_CurrentStageChoice = _value;
            Save();
        }
    }
}
