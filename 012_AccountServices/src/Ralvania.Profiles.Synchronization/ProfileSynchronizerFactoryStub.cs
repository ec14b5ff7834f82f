/*
 * Gives each profile a private synchronizer with no triggers that starts synchronized and reports
 * synchronized on every run, touching nothing.
 */
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    // Local profiles: their synchronizers have nothing to synchronize with
    public class ProfileSynchronizerFactoryStub : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        public ISynchronizer<IProfile> Create(IProfile profile)
        {
            return new LocalSynchronizer(profile);
        }

        private class LocalSynchronizer : SynchronizerBase, ISynchronizer<IProfile>
        {
            public LocalSynchronizer(IProfile profile)
                : base(Enumerable.Empty<ISynchronizationTrigger>())
            {
                Entity = profile;
                // The state is set up front, so the synchronizer reads as synchronized before any
                // run.
                SetState(SynchronizationState.Synchronized);
            }

            public IProfile Entity { get; }

            protected override UniTask<SynchronizationState> DoSynchronize(CancellationToken cancellationToken)
            {
                // Completes at once, with no remote call.
                return UniTask.FromResult(SynchronizationState.Synchronized);
            }
        }
    }
}
