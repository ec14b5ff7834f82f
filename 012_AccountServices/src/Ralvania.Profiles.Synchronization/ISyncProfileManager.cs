using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Synchronization
{
    // A profile manager whose changes go through the profile service and the profile synchronizers;
    // their errors come out as ProfileSynchronizationException
    public interface ISyncProfileManager : IProfileManager
    {
        UniTask Synchronize(CancellationToken cancellationToken = default);

        UniTask Synchronize(IProfile profile, CancellationToken cancellationToken = default);

        UniTask<IProfile> SynchronizedCreate(string nickname, CancellationToken cancellationToken = default);

        UniTask<IProfile> SynchronizedDelete(IProfile profile, CancellationToken cancellationToken = default);

        UniTask<IProfile> SynchronizedUpdate(IProfile profile, CancellationToken cancellationToken = default);

        UniTask<IProfile> SynchronizedRemove(IProfile profile, CancellationToken cancellationToken = default);

        UniTask<IProfile> SynchronizedAddAndSelect(IProfile profile, CancellationToken cancellationToken = default);
    }
}
