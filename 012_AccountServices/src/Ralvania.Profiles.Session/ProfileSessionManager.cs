using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
    public abstract class ProfileSessionManager : IProfileSessionManager, IDisposable
    {
        protected ProfileSessionManager(IProfileManager profileManager)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IProfileSession> Sessions => throw new NotImplementedException();

        protected abstract IProfileSession CreateProfileContext(IProfile profile);

        public IProfileSession GetCurrent() => throw new NotImplementedException();

        public IProfileSession GetOrCreate(IProfile profile) => throw new NotImplementedException();

        public bool IsPlaying(IProfile profile) => throw new NotImplementedException();

        public virtual UniTask<IProfileSession> Start(IProfile profile) => throw new NotImplementedException();

        public virtual UniTask<IProfileSession> Quit(IProfile profile) => throw new NotImplementedException();

        public virtual void Dispose() => throw new NotImplementedException();
    }
}
