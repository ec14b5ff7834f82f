/*
 * Binds the profile session lifecycle to four injected commands: the manager creates a nested
 * Session per profile, and each Session runs the matching command while keeping its PlaySession in
 * step. Start opens a play session, Reload replaces it, Quit clears it, and TearDown runs the
 * optional teardown command before the base teardown.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Commands;
using TellaRel;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using System;
using UnityEngine;

namespace TellaRel.Profiles
{
    public class ProfileSessionManager : Ralvania.Profiles.Session.ProfileSessionManager
    {
        private readonly ICommand startProfile;
        private readonly ICommand quitProfile;
        private readonly ICommand reloadProfile;
        private readonly ICommand teardownProfile;

        public ProfileSessionManager(
            IProfileManager profileManager,
            ICommand startProfile,
            ICommand quitProfile,
            ICommand reloadProfile,
            ICommand teardownProfile)
            : base(profileManager)
        {
            this.startProfile = startProfile;
            this.quitProfile = quitProfile;
            this.reloadProfile = reloadProfile;
            this.teardownProfile = teardownProfile;
        }

        protected override IProfileSession CreateProfileContext(IProfile profile)
        {
            return new Session(profile, startProfile, quitProfile, reloadProfile, teardownProfile);
        }

        class Session : ProfileSession
        {
            private readonly ICommand start;
            private readonly ICommand quit;
            private readonly ICommand reload;
            private readonly ICommand teardown;

            public Session(IProfile profile, ICommand start, ICommand quit, ICommand reload, ICommand teardown = null)
                : base(profile)
            {
                this.start = start;
                this.quit = quit;
                this.reload = reload;
                this.teardown = teardown;
            }

            public override async UniTask<IProfilePlaySession> Start()
            {
                // The play session is assigned before the start command runs, so it stays set even
                // if the command throws.
                PlaySession = new ProfilePlaySession(Profile);

                await start.Execute();

                return PlaySession;
            }

            public override async UniTask<IProfilePlaySession> Reload()
            {
                // Reload needs a running play session; only after the reload command completes
                // does a fresh ProfilePlaySession replace the old one.
                if (PlaySession == null)
                {
                    throw new InvalidOperationException("no play session");
                }

                await reload.Execute();

                return PlaySession = new ProfilePlaySession(Profile);
            }

            public override async UniTask<IProfilePlaySession> Quit()
            {
                await quit.Execute();
                // Keeps the old play session so it can be returned after the field is cleared; if
                // the quit command throws, the field is left unchanged.
                var playSession = PlaySession;
                PlaySession = null;
                return playSession;
            }

            public override async UniTask<IProfilePlaySession> TearDown()
            {
                // The teardown command is optional in Session's constructor, so a null one is
                // skipped.
                if (teardown != null)
                {
                    await teardown.Execute();
                }

                return await base.TearDown();
            }
        }
    }
}
