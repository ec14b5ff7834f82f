namespace Ralvania.Profiles.Session
{
    // Sessions that only open and close their play session, with no command behind them
    public class ProfileSessionManagerStub : ProfileSessionManager
    {
        public ProfileSessionManagerStub(IProfileManager profileManager)
            : base(profileManager)
        {
        }

        protected override IProfileSession CreateProfileContext(IProfile profile)
        {
            return new ProfileSession(profile);
        }
    }
}
