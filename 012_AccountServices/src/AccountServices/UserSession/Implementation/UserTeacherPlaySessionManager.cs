/*
 * Starts and quits a play session by loading a whole scene inside a transition: Start loads the
 * scene named MainMenu, and Quit loads ScLoginAccess. Both methods are virtual and the transition
 * manager is protected, so subclasses can replace either path.
 */
#nullable enable
using System;
using Cysharp.Threading.Tasks;
using TalreLin.Transitions;
using UnityEngine.SceneManagement;
using Ralvania.Profiles.Session;

namespace TalreLin.AccountServices.UserSession
{
    public class UserTeacherPlaySessionManager : IUserPlaySessionManager
    {
        protected ITransitionerManager transitionerManager;

        public UserTeacherPlaySessionManager(ITransitionerManager transitionerManager)
        {
            this.transitionerManager = transitionerManager;
        }

        public virtual async UniTask Start()
        {
            await transitionerManager.Transition(async _ => {
                // LoadSceneAsync without a mode loads in Single mode, which unloads the scenes
                // already loaded.
                await SceneManager.LoadSceneAsync("MainMenu");
            });
        }

        public virtual async UniTask Quit()
        {
            await transitionerManager.Transition(async _ => {
                await SceneManager.LoadSceneAsync("ScLoginAccess");
            });
        }
    }
}
