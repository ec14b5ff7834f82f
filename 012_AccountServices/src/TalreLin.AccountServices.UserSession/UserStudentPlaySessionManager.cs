/*
 * The student path of the user play session. Start plays the current profile through the profile
 * session manager. Quit ends a playing session, then loads the login scene in a transition unless
 * the session's quit has already reached it.
 */
#nullable enable
using System;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using TalreLin.Transitions;
using UnityEngine.SceneManagement;

namespace TalreLin.AccountServices.UserSession
{
    /// <summary>
    /// A student plays their own profile, the current one; quitting goes back to the login.
    /// </summary>
    public class UserStudentPlaySessionManager : IUserPlaySessionManager
    {
        /// <summary>
        /// Compared with the active scene's name and also loaded by name, so it must match the
        /// login scene's built name.
        /// </summary>
        private const string LoginScene = "ScLoginAccess";

        private readonly IProfileManager profileManager;
        private readonly IProfileSessionManager profileSessionManager;
        private readonly ITransitionerManager transitionerManager;

        public UserStudentPlaySessionManager(IProfileManager profileManager, IProfileSessionManager profileSessionManager, ITransitionerManager transitionerManager)
        {
            this.profileManager = profileManager;
            this.profileSessionManager = profileSessionManager;
            this.transitionerManager = transitionerManager;
        }

        public async UniTask Start()
        {
            // Having no current profile is an error rather than a silent no-op.
            var profile = profileManager.Current ?? throw new InvalidOperationException("The student has no profile to play");
            await profileSessionManager.Start(profile);
        }

        public async UniTask Quit()
        {
            var session = profileSessionManager.GetCurrent();
            if (session != null && session.IsPlaying())
            {
                await profileSessionManager.Quit(session.Profile);

                // The profile's quit command may have gone back to the login already
                if (SceneManager.GetActiveScene().name == LoginScene)
                    return;
            }

            // Reached when no session is playing, or when quitting left another scene active; the
            // transition's token is not passed to the load.
            await transitionerManager.Transition(async _ => {
                await SceneManager.LoadSceneAsync(LoginScene);
            });
        }
    }
}
