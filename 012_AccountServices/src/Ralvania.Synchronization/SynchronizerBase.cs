/*
 * Synchronize lets only one run happen at a time, wraps the subclass's DoSynchronize, and turns
 * the outcome into the published state and fault. The state lives in an AsyncReactiveProperty,
 * starting at AwaitingSynchronization, that StateStream exposes to listeners such as
 * CompositeSynchronizer. Subclasses choose the state after a failure through GetFaultState and
 * control logging by overriding Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Ralvania.Synchronization
{
    /// <summary>
    /// Runs one synchronization at a time, keeps its state and fault, and owns its triggers:
    /// they start on Initialize (call it once the subclass is set up) and stop on Dispose.
    /// </summary>
    public abstract class SynchronizerBase : ISynchronizer, IDisposable
    {
        [Serializable]
        public class DebugSettings
        {
            public bool enabled;
        }

        private readonly List<ISynchronizationTrigger> triggers;
        private readonly DebugSettings debugSettings;
        private readonly AsyncReactiveProperty<SynchronizationState> state = new AsyncReactiveProperty<SynchronizationState>(SynchronizationState.AwaitingSynchronization);
        private Exception fault;
        /// <summary>
        /// Guards Initialize so the triggers start only once.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Guards Dispose, and keeps SetState from writing to the disposed property.
        /// </summary>
        private bool disposed;

        protected SynchronizerBase(IEnumerable<ISynchronizationTrigger> triggers, DebugSettings debugSettings = null)
        {
            this.triggers = triggers?.ToList() ?? new List<ISynchronizationTrigger>();
            this.debugSettings = debugSettings ?? new DebugSettings();
        }

        public bool IsSynchronizing { get; private set; }

        public virtual Exception Fault => fault;

        public SynchronizationState State => state.Value;

        public IUniTaskAsyncEnumerable<SynchronizationState> StateStream => state;

        public async UniTask<SynchronizationState> Synchronize(CancellationToken cancellationToken = default)
        {
            // Callers that arrive during a run wait for it to end, then start their own run. The
            // loop re-checks in case another waiting caller started first.
            while (IsSynchronizing)
            {
                await UniTask.WaitWhile(() => IsSynchronizing, cancellationToken: cancellationToken);
            }

            IsSynchronizing = true;
            // Kept so that a cancelled run restores the state shown before it.
            var previous = State;
            SetState(SynchronizationState.Synchronizing);
            try
            {
                var result = await DoSynchronize(cancellationToken);
                fault = null;
                // RestoringNewest and SuccessButSkipped are published as Synchronized, but the
                // caller still receives the original result.
                SetState(result == SynchronizationState.RestoringNewest || result == SynchronizationState.SuccessButSkipped ? SynchronizationState.Synchronized : result);
                Log($"synchronized: {result}");
                return result;
            }
            catch (OperationCanceledException)
            {
                // Cancellation leaves the previous fault unchanged.
                SetState(previous);
                Log("synchronization cancelled");
                throw;
            }
            catch (Exception exception)
            {
                // The fault is always an AggregateException, with a non-aggregate failure as its
                // InnerException. GetFaultState still receives the unwrapped exception.
                fault = exception as AggregateException ?? new AggregateException(exception);
                SetState(GetFaultState(exception));
                Log($"synchronization failed: {exception.GetType().Name}: {exception.Message}");
                throw;
            }
            finally
            {
                // Cleared on every path, so waiting callers proceed after a failure or a
                // cancellation too.
                IsSynchronizing = false;
            }
        }

        /// <summary>One synchronization; returns the state it ends in, throws what made it fail.</summary>
        protected abstract UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken);

        /// <summary>The state after a failed synchronization.</summary>
        protected virtual SynchronizationState GetFaultState(Exception exception)
        {
            return SynchronizationState.AwaitingSynchronization;
        }

        protected void SetState(SynchronizationState value)
        {
            // After Dispose, state changes are dropped because the property is already disposed.
            if (!disposed)
            {
                state.Value = value;
            }
        }

        protected virtual void Log(string message)
        {
            if (debugSettings.enabled)
            {
                Debug.Log($"{GetType().Name}: {message}");
            }
        }

        public virtual void Initialize()
        {
            if (initialized)
            {
                return;
            }

            initialized = true;
            foreach (var trigger in triggers)
            {
                trigger.Initialize(this);
            }
        }

        public virtual void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            // Triggers are disposed only if Initialize had started them.
            if (initialized)
            {
                foreach (var trigger in triggers)
                {
                    trigger.Dispose();
                }
            }

            state.Dispose();
        }
    }
}
