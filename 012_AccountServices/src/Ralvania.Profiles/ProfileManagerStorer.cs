/*
 * Persists the profile manager's state. Initialize loads the stored JSON into the manager, then
 * subscribes so that each state the manager pushes is written back and flushed at once. Loading
 * comes before subscribing: because SetState notifies observers, subscribing first would
 * immediately re-save what was just read. Save can also be called directly to store the current
 * state.
 */
using System;
using Ralvania.Profiles.Storage;
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.Persistence;

namespace Ralvania.Profiles
{
    // Keeps the profiles and the current one in the data storage, as JSON under "Profiles"
    public class ProfileManagerStorer : Zenject.IInitializable, IDisposable, IObserver<ProfileManagerState>
    {
        public const string storageKey = "Profiles";

        private readonly IStateable<ProfileManagerState> stateable;
        private readonly IObservable<ProfileManagerState> observable;
        private readonly IFullDataStorage storage;
        private IDisposable subscription;

        public ProfileManagerStorer(IStateable<ProfileManagerState> stateable, IObservable<ProfileManagerState> observable, IFullDataStorage storage)
        {
            this.stateable = stateable;
            this.observable = observable;
            this.storage = storage;
        }

        public void Initialize()
        {
            Load();
            // Drops an earlier subscription so that a second Initialize doesn't leave two of them.
            subscription?.Dispose();
            subscription = observable.Subscribe(this);
        }

        public void Load()
        {
            // Without a stored key, the manager's state is left untouched.
            if (storage.HasKey(storageKey))
            {
                stateable.SetState(JsonUtility.FromJson<ProfileManagerState>(storage.GetString(storageKey)));
            }
        }

        public void Save()
        {
            Save(stateable.GetState());
        }

        private void Save(ProfileManagerState state)
        {
            storage.SetString(storageKey, JsonUtility.ToJson(state));
            // Each write is flushed to the storage immediately.
            storage.Save();
        }

        public void Dispose()
        {
            subscription?.Dispose();
            subscription = null;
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
