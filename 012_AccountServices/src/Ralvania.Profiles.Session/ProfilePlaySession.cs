using System;

namespace Ralvania.Profiles.Session
{
    public class ProfilePlaySession : IProfilePlaySession
    {
        public ProfilePlaySession(IProfile profile)
        {
            throw new NotImplementedException();
        }

        public IProfile Profile => throw new NotImplementedException();

        public bool Paused => throw new NotImplementedException();

        public void Pause() => throw new NotImplementedException();

        public void Resume() => throw new NotImplementedException();
    }
}
