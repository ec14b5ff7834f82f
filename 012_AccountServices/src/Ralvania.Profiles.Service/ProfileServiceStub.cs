using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Service
{
    public class ProfileServiceStub : IProfileService
    {
        public ProfileServiceStub(IEnumerable<IProfile> profiles, float delay)
        {
            throw new NotImplementedException();
        }

        public UniTask<IProfile> Create(string nickname, CancellationToken cancellationToken = default) => throw new NotImplementedException();

        public UniTask<IProfile> Delete(IProfile profile, CancellationToken cancellationToken = default) => throw new NotImplementedException();

        public UniTask<IProfile> Update(IProfile profile, CancellationToken cancellationToken = default) => throw new NotImplementedException();

        public UniTask<IProfile> Get(string id, CancellationToken cancellationToken = default) => throw new NotImplementedException();

        public UniTask<IEnumerable<IProfile>> GetProfiles(CancellationToken cancellationToken = default) => throw new NotImplementedException();
    }
}
