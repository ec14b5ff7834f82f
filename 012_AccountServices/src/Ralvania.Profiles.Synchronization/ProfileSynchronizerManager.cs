/*
 * Keeps one synchronizer per profile id. The injected factory creates it on first need and
 * replaces it when a different object arrives under the same id. Every new synchronizer's state
 * stream triggers RefreshState. RefreshState recomputes the summary with GetState and writes it to
 * a reactive property only when it changed, and GetStateStream hands out that property. Dispose
 * cancels those subscriptions before disposing the synchronizers and the property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    // One synchronizer per profile; its state sums up theirs
    public class ProfileSynchronizerManager : ISynchronizerManager<IProfile>, IDisposable
    {
        /// <summary>
        /// The factory's Create method as a delegate, so both constructors fill one field.
        /// </summary>
        private readonly Func<IProfile, ISynchronizer<IProfile>> create;
        private readonly Dictionary<string, ISynchronizer<IProfile>> synchronizers = new Dictionary<string, ISynchronizer<IProfile>>();
        /// <summary>
        /// Starts as Synchronized, which is what GetState returns with no synchronizers.
        /// </summary>
        private readonly AsyncReactiveProperty<SynchronizationState> state = new AsyncReactiveProperty<SynchronizationState>(SynchronizationState.Synchronized);
        /// <summary>
        /// Cancelled once by Dispose. It ends every state subscription and stops RefreshState from
        /// writing to the disposed property.
        /// </summary>
        private readonly CancellationTokenSource disposeCancellation = new CancellationTokenSource();

        public ProfileSynchronizerManager(IFactory<IProfile, ISynchronizer<IProfile>> factory)
        {
            create = factory.Create;
        }

        // The installers bind the factory through Zenject
        [Zenject.Inject]
        public ProfileSynchronizerManager(Zenject.IFactory<IProfile, ISynchronizer<IProfile>> factory)
        {
            create = factory.Create;
        }

        public ISynchronizer<IProfile> Get(IProfile profile)
        {
            // Looks up by Id only. The stored synchronizer may belong to an older object with the
            // same Id, which GetOrCreate checks for.
            return profile != null && synchronizers.TryGetValue(profile.Id, out var synchronizer) ? synchronizer : null;
        }

        public ISynchronizer<IProfile> GetOrCreate(IProfile profile)
        {
            var synchronizer = Get(profile);
            // Reuse needs the very same object; an equal but different instance gets a new
            // synchronizer.
            if (synchronizer != null && ReferenceEquals(synchronizer.Entity, profile))
            {
                return synchronizer;
            }

            // The profile manager replaced the profile: its synchronizers must sync the new one, not keep the old one
            (synchronizer as IDisposable)?.Dispose();
            // profile must not be null here, since its Id is read. The new synchronizer overwrites
            // the old one under the same key.
            synchronizer = synchronizers[profile.Id] = create(profile);
            (synchronizer as SynchronizerBase)?.Initialize();
            // Fire-and-forget loop: each state change of this synchronizer refreshes the summary
            // until disposeCancellation is cancelled.
            synchronizer.StateStream.ForEachAsync(_ => RefreshState(), disposeCancellation.Token).Forget();
            return synchronizer;
        }

        // The profile is gone: its synchronizer stops and no longer counts in the state
        public void Remove(IProfile profile)
        {
            if (profile != null && synchronizers.Remove(profile.Id, out var synchronizer))
            {
                (synchronizer as IDisposable)?.Dispose();
                // Refreshed after removal, so a busy or failing profile that is gone no longer
                // decides the summary.
                RefreshState();
            }
        }

        public SynchronizationState GetState()
        {
            var states = synchronizers.Values.Select(synchronizer => synchronizer.State).ToList();
            // Checked in priority order, and the first state any synchronizer is in wins. One
            // Synchronizing and one AwaitingSynchronization give Synchronizing. States outside
            // this list count as Synchronized.
            foreach (var candidate in new[] { SynchronizationState.Synchronizing, SynchronizationState.RestoringNewest, SynchronizationState.RemotelyOutOfDate, SynchronizationState.AwaitingSynchronization })
            {
                if (states.Contains(candidate))
                {
                    return candidate;
                }
            }

            return SynchronizationState.Synchronized;
        }

        public IUniTaskAsyncEnumerable<SynchronizationState> GetStateStream()
        {
            return state;
        }

        private void RefreshState()
        {
            var current = GetState();
            // Skips writes after Dispose and skips equal values, so subscribers see only real
            // changes.
            if (!disposeCancellation.IsCancellationRequested && state.Value != current)
            {
                state.Value = current;
            }
        }

        public void Dispose()
        {
            // A second call returns at once.
            if (disposeCancellation.IsCancellationRequested)
            {
                return;
            }

            disposeCancellation.Cancel();
            foreach (var synchronizer in synchronizers.Values.OfType<IDisposable>())
            {
                synchronizer.Dispose();
            }

            synchronizers.Clear();
            // Disposed last, once no subscription can write to it.
            state.Dispose();
        }
    }
}
