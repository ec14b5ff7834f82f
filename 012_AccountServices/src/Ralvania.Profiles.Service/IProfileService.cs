/*
 * Asynchronous profile operations against a backend: create from a nickname, delete, update, get
 * one by id and list all, each taking an optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Service
{
    public interface IProfileService
    {
        UniTask<IProfile> Create(string nickname, CancellationToken cancellationToken = default);

        UniTask<IProfile> Delete(IProfile profile, CancellationToken cancellationToken = default);

        UniTask<IProfile> Update(IProfile profile, CancellationToken cancellationToken = default);

        UniTask<IProfile> Get(string id, CancellationToken cancellationToken = default);

        UniTask<IEnumerable<IProfile>> GetProfiles(CancellationToken cancellationToken = default);
    }
}
