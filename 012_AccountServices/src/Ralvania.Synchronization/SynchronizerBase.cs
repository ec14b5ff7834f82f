using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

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

        protected SynchronizerBase(IEnumerable<ISynchronizationTrigger> triggers, DebugSettings debugSettings = null)
        {
            throw new NotImplementedException();
        }

        public bool IsSynchronizing => throw new NotImplementedException();

        public Exception Fault => throw new NotImplementedException();

        public SynchronizationState State => throw new NotImplementedException();

        public IUniTaskAsyncEnumerable<SynchronizationState> StateStream => throw new NotImplementedException();

        public UniTask<SynchronizationState> Synchronize(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        /// <summary>One synchronization; returns the state it ends in, throws what made it fail.</summary>
        protected abstract UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken);

        public void Initialize()
        {
            throw new NotImplementedException();
        }

        public virtual void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
