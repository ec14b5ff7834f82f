/*
 * Keeps one session per profile id, made once by the subclass's CreateProfileContext and reused
 * afterwards. Start tears down every other session with an open play session before starting the
 * requested one, and makes the profile current when the profile manager holds it. The optional
 * profile manager's removal event drops idle sessions, and Dispose unsubscribes from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
    // One session per profile; the current session is the one with a play session
    public abstract class ProfileSessionManager : IProfileSessionManager, IDisposable
    {
        private readonly IProfileManager profileManager;
        /// <summary>
        /// Keyed by profile id, so a new instance of the same profile finds the existing session.
        /// </summary>
        private readonly Dictionary<string, IProfileSession> sessions = new Dictionary<string, IProfileSession>();

        protected ProfileSessionManager(IProfileManager profileManager)
        {
            this.profileManager = profileManager;
            if (profileManager != null)
            {
                profileManager.onRemoved += OnProfileRemoved;
            }
        }

        public IEnumerable<IProfileSession> Sessions => sessions.Values.ToList();

        protected abstract IProfileSession CreateProfileContext(IProfile profile);

        public IProfileSession GetCurrent()
        {
            // A paused play session still counts, so the current session need not be playing.
            return sessions.Values.FirstOrDefault(s => s.PlaySession != null);
        }

        public IProfileSession GetOrCreate(IProfile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException(nameof(profile));
            }

            if (!sessions.TryGetValue(profile.Id, out var session))
            {
                session = sessions[profile.Id] = CreateProfileContext(profile);
            }

            return session;
        }

        public bool IsPlaying(IProfile profile)
        {
            return profile != null && sessions.TryGetValue(profile.Id, out var session) && session.IsPlaying();
        }

        public virtual async UniTask<IProfileSession> Start(IProfile profile)
        {
            var session = GetOrCreate(profile);
            // Other open play sessions are torn down first, one at a time, so the new one does not
            // run alongside them.
            foreach (var other in sessions.Values.Where(s => s != session && s.PlaySession != null).ToList())
            {
                await other.TearDown();
            }

            // A profile the manager does not hold is started without becoming current.
            if (profileManager != null && profileManager.Contains(profile))
            {
                profileManager.Current = profile;
            }

            await session.Start();
            return session;
        }

        public virtual async UniTask<IProfileSession> Quit(IProfile profile)
        {
            // Quitting a profile that has no session creates one for it first.
            var session = GetOrCreate(profile);
            await session.Quit();
            return session;
        }

        private void OnProfileRemoved(IProfile profile)
        {
            // A session with an open play session is kept, so removing a playing profile leaves
            // its session in place.
            if (sessions.TryGetValue(profile.Id, out var session) && session.PlaySession == null)
            {
                sessions.Remove(profile.Id);
            }
        }

        public virtual void Dispose()
        {
            if (profileManager != null)
            {
                profileManager.onRemoved -= OnProfileRemoved;
            }
        }
    }
}
