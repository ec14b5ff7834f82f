using System;

namespace Ralvania.Synchronization
{
    /// <summary>Starts its synchronizer's synchronizations; the synchronizer initializes it and disposes it.</summary>
    public interface ISynchronizationTrigger : IDisposable
    {
        void Initialize(ISynchronizer synchronizer);
    }
}
