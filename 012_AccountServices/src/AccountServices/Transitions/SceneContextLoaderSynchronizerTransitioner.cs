/*
 * Wraps another ISceneContextLoader, so each scene load runs inside a transition from
 * ITransitionerManager. Before it loads a scene listed in
 * syncProfileStateConflictWhenOnLoadedScenes, it checks whether the current profile's synchronizer
 * last failed with a profile-state synchronization error. If so, it pauses the play session and
 * synchronizes again. When that result is SuccessButSkipped, it reloads the session instead of
 * loading the scene. Otherwise the enclosed loader loads the scene and it becomes the active
 * scene. For scenes in unloadResourcesWhenOnLoadedScenes, unused assets are then unloaded once the
 * transition is over. Context, Registry and both unload methods pass straight through to the
 * enclosed loader.
 */
using System;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.SceneFieldUtility;
using Cysharp.Threading.Tasks;
using TalreLin.Transitions;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using TalreLin.Zenject.SceneContextHierarchy;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using Cysharp.Threading.Tasks.Linq;

namespace TalreLin.AccountServices.Transitions
{
    public class SceneContextLoaderSynchronizerTransitioner : ISceneContextLoader
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Scenes for which a pending profile-state sync failure is handled before the load.
            /// </summary>
            public List<SceneField> syncProfileStateConflictWhenOnLoadedScenes;
            /// <summary>
            /// Scenes after whose load Resources.UnloadUnusedAssets runs.
            /// </summary>
            public List<SceneField> unloadResourcesWhenOnLoadedScenes;
        }

        private readonly Settings settings;
        private readonly ISceneContextLoader enclosed;

        private readonly ITransitionerManager                     transitionerManager;
        private readonly ISynchronizerManager<IProfile>           profileSynchronizerManager;
        private readonly IProfileSessionManager                   profileSessionManager;
        private readonly IExplorationClaimController              explorationClaimController;

        public SceneContextLoaderSynchronizerTransitioner
        (
            Settings settings,
            ISceneContextLoader enclosed,
            ITransitionerManager transitionerManager,
            ISynchronizerManager<IProfile> profileSynchronizerManager,
            IProfileSessionManager                     profileSessionManager,
            IExplorationClaimController                explorationClaimController
        )
        {
            this.profileSynchronizerManager = profileSynchronizerManager;
            this.settings                   = settings;
            this.enclosed                   = enclosed;
            this.transitionerManager        = transitionerManager;
            this.profileSessionManager    = profileSessionManager;
            this.explorationClaimController = explorationClaimController;
        }

        public SceneContext         Context => this.enclosed.Context;

        public SceneContextRegistry Registry => this.enclosed.Registry;

        public async UniTask<ISceneContextLoader> LoadSceneAsync(string sceneName, LoadSceneParameters parameters,
            LoadSceneRelationship                                        relationship = LoadSceneRelationship.None,
            Action<DiContainer>                                          extraBindings     = null,
            Action<DiContainer>                                          extraBindingsLate = null,
            Action<AsyncOperation>                                       customOperation   = null)
        {
            // Stays null when the sync path reloaded the session. The caller then receives null,
            // and resource unloading is skipped.
            ISceneContextLoader result = null;

            await transitionerManager.Transition(async token => {
                if(!await TrySyncProfileStateConflict(sceneName)) {
                    result = await this.enclosed.LoadSceneAsync(sceneName, parameters, relationship, extraBindings, extraBindingsLate, customOperation);
                    // The new scene is looked up by name, so this relies on the loaded scene being
                    // named sceneName.
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
                }
            });

            // Runs after the transition has finished, outside its callback.
            if(result is not null) {
                await TryUnloadResources(sceneName);
            }

            return result;
        }

        private async UniTask<bool> TrySyncProfileStateConflict(string sceneName)
        {
            // Returns false, which lets the normal load go ahead, when sceneName is not in the
            // list. An empty list also gives false.
            if(this.settings.syncProfileStateConflictWhenOnLoadedScenes.All(s => s.SceneName != sceneName))
                return false;

            IProfileSession current = this.profileSessionManager.GetCurrent();
            // Without a current session there is nothing to synchronize, so the load goes ahead.
            if(current is null)
                return false;

            ISynchronizer<IProfile> profileSync = this.profileSynchronizerManager.GetOrCreate(current.Profile);

            // Only a fault whose inner exception is ProfileStateSynchronizationException starts a
            // resync. No fault, or any other fault, falls through to the normal load.
            if(current is not null && profileSync.Fault?.InnerException is ProfileStateSynchronizationException) {
                //Prevent simultaneous synchronizations
                try {
                    // Resume sits in finally, so the session resumes after an exception and after
                    // Reload too.
                    current.PlaySession.Pause();
                    var syncResult = await profileSync.Synchronize();
                    // Only SuccessButSkipped reloads the session and suppresses the scene load.
                    // Any other result returns false, and the scene loads.
                    if(syncResult == SynchronizationState.SuccessButSkipped) {
                        Debug.Log($"===> {nameof(SceneContextLoaderSynchronizerTransitioner)} for {profileSync.GetType().Name}: restoring a newer version, reload session");
                        await current.Reload();
                        return true;
                    }
                }
                catch(Exception exception) {
                    // The exception is logged, not rethrown, so a failed resync still lets the
                    // scene load.
                    Debug.LogException(new Exception($"Unexpected exception: {exception.Message}", exception));
                }
                finally {
                    current.PlaySession.Resume();
                }
            }

            return false;
        }

        private async UniTask TryUnloadResources(string sceneName)
        {
            if (this.settings.unloadResourcesWhenOnLoadedScenes.Any(s => s.SceneName == sceneName))
            {
                await Resources.UnloadUnusedAssets();
            }
        }

        public UniTask UnloadSceneAsync(string sceneName)
        {
            return this.enclosed.UnloadSceneAsync(sceneName);
        }

        public UniTask UnloadSceneAsync(string sceneName, UnloadSceneOptions unloadSceneOptions)
        {
            return this.enclosed.UnloadSceneAsync(sceneName, unloadSceneOptions);
        }
    }
}
