using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    /// <summary>Synchronizes its synchronizers of one entity in turn; its state sums up theirs.</summary>
    public class CompositeSynchronizer<T> : SynchronizerBase, ISynchronizer<T>
    {
        public CompositeSynchronizer(T entity, IEnumerable<ISynchronizer<T>> synchronizers, IEnumerable<ISynchronizationTrigger> triggers, DebugSettings debugSettings = null)
            : base(triggers, debugSettings)
        {
            throw new NotImplementedException();
        }

        public T Entity { get; }

        public IEnumerable<ISynchronizer<T>> Synchronizers { get; }

        protected override UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }
}
