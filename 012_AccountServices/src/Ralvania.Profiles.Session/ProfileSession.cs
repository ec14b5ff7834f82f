/*
 * Keeps at most one play session for a profile, opened by Setup, Start or Reload and released by
 * Quit or TearDown. The openers differ only in reuse: Setup keeps an existing play session, while
 * Start and Reload always replace it. The returned tasks are already completed.
 */
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
    // A profile's session: it is playing while it has a play session that is not paused
    public class ProfileSession : IProfileSession
    {
        public ProfileSession(IProfile profile)
        {
            Profile = profile;
        }

        public IProfile Profile { get; }

        public IProfilePlaySession PlaySession { get; protected set; }

        public bool IsPlaying()
        {
            return PlaySession != null && !PlaySession.Paused;
        }

        public virtual IProfilePlaySession Setup()
        {
            // Returns the existing play session when there is one, so a second Setup does not
            // reset its paused state.
            return PlaySession = PlaySession ?? new ProfilePlaySession(Profile);
        }

        public virtual UniTask<IProfilePlaySession> Start()
        {
            return UniTask.FromResult(PlaySession = new ProfilePlaySession(Profile));
        }

        public virtual UniTask<IProfilePlaySession> Reload()
        {
            return UniTask.FromResult(PlaySession = new ProfilePlaySession(Profile));
        }

        public virtual UniTask<IProfilePlaySession> Quit()
        {
            return UniTask.FromResult(Close());
        }

        public virtual UniTask<IProfilePlaySession> TearDown()
        {
            return UniTask.FromResult(Close());
        }

        /// <summary>
        /// Clears the play session and returns the one that was open, or null if none was.
        /// </summary>
        private IProfilePlaySession Close()
        {
            var playSession = PlaySession;
            PlaySession = null;
            return playSession;
        }

        public override string ToString()
        {
            return $"{GetType().Name}({Profile})";
        }
    }
}
