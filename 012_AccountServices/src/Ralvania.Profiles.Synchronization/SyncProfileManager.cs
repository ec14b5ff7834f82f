/*
 * Wraps a profile manager. The members it shares with that manager forward unchanged, while the
 * Synchronized methods pair a local change with a call to the profile service or to the profile's
 * synchronizer. Each remote call goes through Call, which lets cancellation and
 * ProfileSynchronizationException pass and wraps any other exception into a
 * ProfileSynchronizationException naming the profile. Remove also drops the profile's
 * synchronizer, so every removal path, Merge included, ends its synchronization. The order of
 * steps differs by operation: create and delete change the local list only after the service
 * succeeds, while update changes it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Service;
using Ralvania.Profiles.Storage;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    // The profiles of a profile manager, synchronized through the profile service and each profile's synchronizer
    public class SyncProfileManager : ISyncProfileManager
    {
        private readonly IProfileManager manager;
        private readonly IProfileService service;
        private readonly ISynchronizerManager<IProfile> synchronizerManager;

        public SyncProfileManager(IProfileManager manager, IProfileService service, ISynchronizerManager<IProfile> synchronizerManager)
        {
            this.manager = manager;
            this.service = service;
            this.synchronizerManager = synchronizerManager;
        }

        /// <summary>
        /// Events forward to the wrapped manager, so handlers attach to it and fire for changes
        /// made through either object.
        /// </summary>
        public event ProfileHandler onAdded
        {
            add => manager.onAdded += value;
            remove => manager.onAdded -= value;
        }

        public event ProfileHandler onRemoved
        {
            add => manager.onRemoved += value;
            remove => manager.onRemoved -= value;
        }

        public event ProfileHandler onSelected
        {
            add => manager.onSelected += value;
            remove => manager.onSelected -= value;
        }

        public event ProfileHandler onUpdated
        {
            add => manager.onUpdated += value;
            remove => manager.onUpdated -= value;
        }

        public IProfile Current
        {
            get => manager.Current;
            set => manager.Current = value;
        }

        public int Count => manager.Count;

        public int Capacity => manager.Capacity;

        public IProfile Get(string id) => manager.Get(id);

        public bool Contains(IProfile profile) => manager.Contains(profile);

        public void Add(IProfile profile) => manager.Add(profile);

        public void Remove(IProfile profile)
        {
            // Local removal first, then the profile's synchronizer is dropped from the
            // synchronizer manager.
            manager.Remove(profile);
            synchronizerManager.Remove(profile);
        }

        public void Update(IProfile profile) => manager.Update(profile);

        /// <summary>
        /// Only forwards; unlike Remove it does not call the synchronizer manager.
        /// </summary>
        public void Clear() => manager.Clear();

        public ProfileManagerState GetState() => manager.GetState();

        public void SetState(ProfileManagerState state) => manager.SetState(state);

        public IDisposable Subscribe(IObserver<ProfileManagerState> observer) => manager.Subscribe(observer);

        public IEnumerator<IProfile> GetEnumerator() => manager.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // Takes the service's profiles (adds the new ones, renames, removes the ones it no longer has), then synchronizes each
        public async UniTask Synchronize(CancellationToken cancellationToken = default)
        {
            // If listing the profiles fails, the error is thrown before any local change. A null
            // list skips the merge but still synchronizes the local profiles.
            var remoteProfiles = await Call(null, () => service.GetProfiles(cancellationToken));
            if (remoteProfiles != null)
            {
                // Null entries are dropped because Merge reads each one's Id.
                Merge(remoteProfiles.Where(p => p != null).ToList());
            }

            var failures = new List<Exception>();
            // A snapshot, so profiles added or removed during the awaits do not disturb the loop.
            foreach (var profile in this.ToList())
            {
                try
                {
                    await Synchronize(profile, cancellationToken);
                }
                catch (ProfileSynchronizationException exception)
                {
                    failures.Add(exception);
                }
            }

            if (failures.Count > 0)
            {
                // Reports all failures together: two failing profiles give "2 profile(s) could not
                // be synchronized", with both as members of the inner AggregateException.
                throw new ProfileSynchronizationException(null, $"{failures.Count} profile(s) could not be synchronized", new AggregateException(failures));
            }
        }

        public UniTask Synchronize(IProfile profile, CancellationToken cancellationToken = default)
        {
            // Getting or creating the synchronizer happens inside Call, so a failure to create it
            // is wrapped like a failure to sync.
            return Call(profile, () => synchronizerManager.GetOrCreate(profile).Synchronize(cancellationToken));
        }

        public virtual async UniTask<IProfile> SynchronizedCreate(string nickname, CancellationToken cancellationToken = default)
        {
            // Adds the profile returned by the service, and only once the service call succeeded.
            var profile = await Call(null, () => service.Create(nickname, cancellationToken));
            Add(profile);
            return profile;
        }

        public virtual async UniTask<IProfile> SynchronizedDelete(IProfile profile, CancellationToken cancellationToken = default)
        {
            // An unknown profile is refused before any remote call. The service delete runs before
            // the local removal, so a failed delete leaves the profile listed.
            if (!Contains(profile))
            {
                throw new ArgumentException($"Profile {profile} is unknown");
            }

            await Call(profile, () => service.Delete(profile, cancellationToken));
            Remove(profile);
            return profile;
        }

        public async UniTask<IProfile> SynchronizedUpdate(IProfile profile, CancellationToken cancellationToken = default)
        {
            // The local update comes before the service call, so it remains in place if the
            // service call throws.
            Update(profile);
            await Call(profile, () => service.Update(profile, cancellationToken));
            await Synchronize(profile, cancellationToken);
            return profile;
        }

        // Saves the profile remotely before removing it here
        public async UniTask<IProfile> SynchronizedRemove(IProfile profile, CancellationToken cancellationToken = default)
        {
            // If synchronization throws, Remove is not reached and the profile stays.
            await Synchronize(profile, cancellationToken);
            Remove(profile);
            return profile;
        }

        public async UniTask<IProfile> SynchronizedAddAndSelect(IProfile profile, CancellationToken cancellationToken = default)
        {
            // A known profile is updated rather than added twice.
            if (Contains(profile))
            {
                Update(profile);
            }
            else
            {
                Add(profile);
            }

            // It becomes Current before synchronizing, so the selection holds even if the sync
            // throws.
            Current = profile;
            await Synchronize(profile, cancellationToken);
            return profile;
        }

        private void Merge(List<IProfile> remoteProfiles)
        {
            // Local profiles whose Id no remote profile has are removed through Remove, which
            // drops their synchronizers too. ToList takes a snapshot because Remove changes the
            // collection being enumerated.
            foreach (var local in this.Where(local => remoteProfiles.All(remote => remote.Id != local.Id)).ToList())
            {
                Remove(local);
            }

            foreach (var remote in remoteProfiles)
            {
                var local = Get(remote.Id);
                if (local == null)
                {
                    // New remote profiles beyond Capacity are skipped without error. With Count 9
                    // of Capacity 10 and two new remote profiles, only the first in list order is
                    // added.
                    if (Count < Capacity)
                    {
                        Add(remote);
                    }
                }
                else if (local.Nickname != remote.Nickname)
                {
                    local.Nickname = remote.Nickname;
                    Update(local);
                }
            }
        }

        private static async UniTask Call(IProfile profile, Func<UniTask> call)
        {
            // Adapts a call with no result to the generic overload, so both share one error path.
            await Call(profile, async () =>
            {
                await call();
                return true;
            });
        }

        private static async UniTask<T> Call<T>(IProfile profile, Func<UniTask<T>> call)
        {
            try
            {
                return await call();
            }
            catch (OperationCanceledException)
            {
                // Rethrown unchanged, so callers can still tell a cancellation apart.
                throw;
            }
            catch (ProfileSynchronizationException)
            {
                // Already wrapped, so it is not wrapped a second time.
                throw;
            }
            catch (Exception exception)
            {
                // With no profile the message reads "Cannot synchronize the profiles: " followed
                // by the inner message.
                var subject = profile == null ? "the profiles" : $"profile {profile}";
                throw new ProfileSynchronizationException(profile, $"Cannot synchronize {subject}: {exception.Message}", exception);
            }
        }
    }
}
