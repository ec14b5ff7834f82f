/*
 * Persists a profile manager state as JSON under one storage key. Initialize first restores any
 * stored state into the stateable, then subscribes to the observable so that every state it pushes
 * is written back at once through OnNext; Save() writes the current state on demand. Dispose ends
 * that subscription and does nothing if Initialize never ran.
 */
using System;
using VALROVIA.Persistence;
using UnityEngine;
using Ralvania.Profiles.Storage;
using VALROVIA.Core;

namespace TellaRel.Profiles
{
    public class ProfileManagerStorer
        : IDisposable, IObserver<ProfileManagerState>
    {
        private readonly string storageKey;
        private readonly IStateable<ProfileManagerState> stateable;
        private readonly IObservable<ProfileManagerState> observable;
        private readonly IDataStorage storage;
        private IDisposable subscription;

        public ProfileManagerStorer(
            string storageKey,
            IStateable<ProfileManagerState> stateable,
            IObservable<ProfileManagerState> observable,
            IDataStorage storage)
        {
            this.storageKey = storageKey;
            this.stateable = stateable;
            this.observable = observable;
            this.storage = storage;
        }

        public void Initialize()
        {
            Load();
            subscription = observable.Subscribe(this);
        }

        /// <summary>
        /// When the key is absent the current state is left as it is; stored text is parsed with
        /// Unity's JsonUtility, the same serializer Save uses.
        /// </summary>
        public void Load()
        {
            if (storage.HasKey(storageKey))
            {
                stateable.SetState(JsonUtility.FromJson<ProfileManagerState>(storage.GetString(storageKey)));
            }
        }

        private void Save(ProfileManagerState state)
        {
            storage.SetString(storageKey, JsonUtility.ToJson(state));
        }

        public void Save()
        {
            Save(stateable.GetState());
        }

        public void Dispose()
        {
            subscription?.Dispose();
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        public void OnNext(ProfileManagerState value)
        {
            Save(value);
        }
    }
}
