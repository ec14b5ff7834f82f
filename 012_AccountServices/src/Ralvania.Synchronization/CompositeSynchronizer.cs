/*
 * Runs the synchronizers of one entity behind a single SynchronizerBase. DoSynchronize runs them
 * one after another and collects their failures, so one child failing doesn't stop the rest, then
 * throws them together. Between its own runs it mirrors the children by listening to each
 * StateStream and summing their states by priority. Initialize and Dispose cascade down to the
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;

namespace Ralvania.Synchronization
{
    /// <summary>
    /// Synchronizes its synchronizers of one entity in turn. Its state sums up theirs, its fault holds their faults.
    /// When one of them restored a newer remote version, it returns SuccessButSkipped: the entity's local version was
    /// skipped for the remote one, whoever holds the entity must reload it.
    /// </summary>
    public class CompositeSynchronizer<T> : SynchronizerBase, ISynchronizer<T>
    {
        private readonly List<ISynchronizer<T>> synchronizers;
        private readonly CancellationTokenSource disposeCancellation = new CancellationTokenSource();

        public CompositeSynchronizer(T entity, IEnumerable<ISynchronizer<T>> synchronizers, IEnumerable<ISynchronizationTrigger> triggers, DebugSettings debugSettings = null)
            : base(triggers, debugSettings)
        {
            Entity = entity;
            this.synchronizers = synchronizers.ToList();
        }

        public T Entity { get; }

        public IEnumerable<ISynchronizer<T>> Synchronizers => synchronizers;

        public override Exception Fault
        {
            get
            {
                var faults = synchronizers.Select(synchronizer => synchronizer.Fault).Where(fault => fault != null).ToList();
                if (faults.Count == 0)
                {
                    return null;
                }

                // Nested aggregates are flattened one level, e.g. a child fault
                // AggregateException(A, B) plus a child fault C give AggregateException(A, B, C).
                return new AggregateException(faults.SelectMany(fault => fault is AggregateException aggregate ? (IEnumerable<Exception>)aggregate.InnerExceptions : new[] { fault }));
            }
        }

        public override void Initialize()
        {
            // Only children deriving from SynchronizerBase have an Initialize to call, and they
            // start before this composite's own triggers.
            foreach (var synchronizer in synchronizers.OfType<SynchronizerBase>())
            {
                synchronizer.Initialize();
            }

            foreach (var synchronizer in synchronizers)
            {
                // Each state change of a child recomputes the composite's state. These loops end
                // when Dispose cancels disposeCancellation.
                synchronizer.StateStream.ForEachAsync(_ => RefreshState(), disposeCancellation.Token).Forget();
            }

            base.Initialize();
        }

        protected override async UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken)
        {
            var results = new List<SynchronizationState>();
            var exceptions = new List<Exception>();
            foreach (var synchronizer in synchronizers)
            {
                try
                {
                    // Sequential: each child starts only after the previous one has finished or
                    // failed.
                    results.Add(await synchronizer.Synchronize(cancellationToken));
                }
                catch (OperationCanceledException)
                {
                    // Cancellation aborts the whole run at once instead of being collected with
                    // the other failures.
                    throw;
                }
                catch (Exception exception)
                {
                    exceptions.Add(exception);
                }
            }

            if (exceptions.Count > 0)
            {
                // Children that succeeded keep their results, but the composite run as a whole
                // fails.
                throw new AggregateException(exceptions);
            }

            // E.g. results [Synchronized, RestoringNewest] give SuccessButSkipped, which the base
            // publishes as Synchronized while returning it to the caller.
            return results.Contains(SynchronizationState.RestoringNewest) ? SynchronizationState.SuccessButSkipped : Sum(results);
        }

        protected override SynchronizationState GetFaultState(Exception exception)
        {
            // After a failure, the composite shows the summed children states, e.g. one child left
            // RemotelyOutOfDate by a failed restore makes the composite RemotelyOutOfDate.
            return Sum(synchronizers.Select(synchronizer => synchronizer.State));
        }

        private void RefreshState()
        {
            // During the composite's own run, its Synchronizing state is not overwritten by child
            // updates.
            if (!IsSynchronizing)
            {
                SetState(Sum(synchronizers.Select(synchronizer => synchronizer.State)));
            }
        }

        private static SynchronizationState Sum(IEnumerable<SynchronizationState> states)
        {
            var all = states.ToList();
            // The first state found in this priority order wins. If none is present, e.g. all
            // children are Synchronized or SuccessButSkipped, or there are no children at all, the
            // sum is Synchronized.
            foreach (var state in new[] { SynchronizationState.Synchronizing, SynchronizationState.RestoringNewest, SynchronizationState.RemotelyOutOfDate, SynchronizationState.AwaitingSynchronization })
            {
                if (all.Contains(state))
                {
                    return state;
                }
            }

            return SynchronizationState.Synchronized;
        }

        public override void Dispose()
        {
            // Cancelled first so the state-listening loops stop before the children are disposed.
            disposeCancellation.Cancel();
            disposeCancellation.Dispose();
            foreach (var synchronizer in synchronizers.OfType<IDisposable>())
            {
                synchronizer.Dispose();
            }

            base.Dispose();
        }
    }
}
