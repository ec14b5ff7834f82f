using System;

namespace Ralvania.Profiles.Session
{
    public class ProfileSessionManagerStub : ProfileSessionManager
    {
        public ProfileSessionManagerStub(IProfileManager profileManager)
            : base(profileManager)
        {
        }

        protected override IProfileSession CreateProfileContext(IProfile profile) => throw new NotImplementedException();
    }
}
