using System;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
    public class ProfileSession : IProfileSession
    {
        public ProfileSession(IProfile profile)
        {
            throw new NotImplementedException();
        }

        public IProfile Profile { get; }

        public IProfilePlaySession PlaySession { get; protected set; }

        public bool IsPlaying() => throw new NotImplementedException();

        public virtual IProfilePlaySession Setup() => throw new NotImplementedException();

        public virtual UniTask<IProfilePlaySession> Start() => throw new NotImplementedException();

        public virtual UniTask<IProfilePlaySession> Reload() => throw new NotImplementedException();

        public virtual UniTask<IProfilePlaySession> Quit() => throw new NotImplementedException();

        public virtual UniTask<IProfilePlaySession> TearDown() => throw new NotImplementedException();
    }
}
