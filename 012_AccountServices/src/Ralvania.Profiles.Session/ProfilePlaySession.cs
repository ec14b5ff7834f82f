/*
 * Holds a profile and a paused flag that starts false; Pause and Resume only set the flag, so
 * repeated calls change nothing more.
 */
namespace Ralvania.Profiles.Session
{
    public class ProfilePlaySession : IProfilePlaySession
    {
        public ProfilePlaySession(IProfile profile)
        {
            Profile = profile;
        }

        public IProfile Profile { get; }

        public bool Paused { get; private set; }

        public void Pause()
        {
            Paused = true;
        }

        public void Resume()
        {
            Paused = false;
        }
    }
}
