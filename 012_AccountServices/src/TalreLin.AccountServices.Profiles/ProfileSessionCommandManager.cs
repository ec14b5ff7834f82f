/*
 * Builds each profile's session through an injected factory. Session adds an app command to the
 * base session's start, reload and quit, and runs that command inside a transition. Each step
 * awaits the base step first, so the command runs only after the base step completes. It then
 * awaits the command and returns the base step's play session unchanged. A missing command, or
 * missing settings, leaves a step as the base step alone.
 */
using System;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using TalreLin.Commands;
using TalreLin.Transitions;
using Zenject;

namespace TalreLin.AccountServices.Profiles
{
    /// <summary>
    /// The profiles' sessions, whose start, reload and quit run the app's commands.
    /// </summary>
    public class ProfileSessionCommandManager : ProfileSessionManager
    {
        /// <summary>
        /// Builds the session object for each profile handed to CreateProfileContext.
        /// </summary>
        private readonly IFactory<IProfile, IProfileSession> sessionFactory;

        public ProfileSessionCommandManager(IProfileManager profileManager, IFactory<IProfile, IProfileSession> sessionFactory)
            : base(profileManager)
        {
            this.sessionFactory = sessionFactory;
        }

        protected override IProfileSession CreateProfileContext(IProfile profile)
        {
            return sessionFactory.Create(profile);
        }

        /// <summary>
        /// A profile's session: starting, reloading or quitting it runs the app's command for it (the game's scenes,
        /// back to the menu) in a transition.
        /// </summary>
        public class Session : ProfileSession
        {
            [Serializable]
            public class Settings
            {
                public CommandScriptableObject start;
                public CommandScriptableObject reload;
                public CommandScriptableObject quit;
            }

            private readonly Settings settings;
            private readonly ITransitionerManager transitionerManager;

            public Session(IProfile profile, Settings settings, ITransitionerManager transitionerManager)
                : base(profile)
            {
                // Null settings become an empty Settings whose three commands are null, so every
                // step skips its command.
                this.settings = settings ?? new Settings();
                this.transitionerManager = transitionerManager;
            }

            public override async UniTask<IProfilePlaySession> Start()
            {
                var playSession = await base.Start();
                await Run(settings.start);
                return playSession;
            }

            public override async UniTask<IProfilePlaySession> Reload()
            {
                var playSession = await base.Reload();
                await Run(settings.reload);
                return playSession;
            }

            public override async UniTask<IProfilePlaySession> Quit()
            {
                var playSession = await base.Quit();
                await Run(settings.quit);
                return playSession;
            }

            private UniTask Run(CommandScriptableObject command)
            {
                // A null command completes at once, without starting a transition.
                if (command == null)
                    return UniTask.CompletedTask;

                // The command runs inside the transition and receives the token the transition
                // passes in; the returned task completes when the transition does.
                return transitionerManager.Transition(cancellationToken => command.Execute(cancellationToken));
            }
        }
    }
}
