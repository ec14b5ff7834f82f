using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Synchronization
{
    public interface ISynchronizer
    {
        bool IsSynchronizing { get; }

        /// <summary>The last synchronization's failure (its cause is the InnerException), null after a success.</summary>
        Exception Fault { get; }

        SynchronizationState State { get; }

        IUniTaskAsyncEnumerable<SynchronizationState> StateStream { get; }

        UniTask<SynchronizationState> Synchronize(CancellationToken cancellationToken = default);
    }

    public interface ISynchronizer<out T> : ISynchronizer
    {
        T Entity { get; }
    }
}
