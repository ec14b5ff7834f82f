using System;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    // A profile's game state as commits: the local one, the ones it changes to, and the restore of a remote one
    public interface IProfileStateManager : IObservable<ICommit>, IDisposable
    {
        ICommit GetState();

        // Restores a commit (null resets the state); throws ProfileStateSynchronizationException when it can't now
        void SetState(ICommit state);

        void UpdateState(ICommit commit);
    }
}
