/*
 * Drives one scene load from a component. Depending on the configured LoadEvent, it starts loading
 * on Awake or Start, or when Escape is released, then calls the injected ISceneContextLoader. The
 * call goes directly, or through an ancestor context when a contract or scene name is set. An
 * optional loader animation, and the transitioner's intro and outro when enabled, frame the load.
 * Settings come from injection when bound, otherwise from the serialized field.
 */
using System;
using TalreLin.SceneFieldUtility;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Logger = UnityEngine.Debug;
using Object = System.Object;
using TalreLin.Transitions;
using UnityEngine.Serialization;
using Component = UnityEngine.Component;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public class SceneContextMonoLoader : MonoBehaviour
    {
        [Serializable]
        public class Settings
        {
            [SerializeField] public bool transitionEnabled;
            [SerializeField] public LoadEvent loadOnEvent;
            [SerializeField] public SceneField sceneToLoad;
            [SerializeField] public LoadSceneParameters parameters;
            [SerializeField] public LoadSceneRelationship relationship = LoadSceneRelationship.Child;
            [SerializeField] public string ancestorContextContractOrSceneName;
            /// <summary>
            /// Not serialized, so it can only be set from code or through an injected Settings
            /// instance.
            /// </summary>
            public Action<DiContainer> extraBindings;
        }

        /// <summary>
        /// Set only after a load finishes without an exception, and never reset here.
        /// </summary>
        public bool IsLoaded { get; private set; }
        public LoadEvent LoadOnEvent { get => settings.loadOnEvent; set => settings.loadOnEvent = value; }
        public SceneField SceneToLoad => settings.sceneToLoad;
        public LoadSceneParameters Parameters => settings.parameters;
        public LoadSceneRelationship Relationship => settings.relationship;
        public string AncestorContextContractOrSceneName => settings.ancestorContextContractOrSceneName;

        [Inject] private ISceneContextLoader loader;

        [Inject] private ITransitioner transitioner;

        [Inject(Optional = true)]
        [SerializeField] private Settings settings;
        
        [Inject(Optional = true)] 
        private ISceneLoaderAnimation loaderAnimation;

        /// <summary>
        /// Stops a second load from starting while one is running, such as after repeated Escape
        /// presses.
        /// </summary>
        private bool isLoading;

        private void Awake()
        {
            if (settings.loadOnEvent == LoadEvent.Awake)
            {
                Load();
            }
        }

        private void Start()
        {
            if (settings.loadOnEvent == LoadEvent.Start)
            {
                Load();
            }
        }

        private void Update()
        {
            if (LoadOnEvent == LoadEvent.Escape && Input.GetKeyUp(KeyCode.Escape))
            {
                // Fire-and-forget: LoadAsync logs its own errors, and the isLoading guard ignores
                // repeats until it finishes.
                LoadAsync();
            }
        }

        public void Load()
        {
            LoadAsync();
        }
        
        public async UniTask LoadAsync()
        {
            // SceneToLoad is looked up by scene name; a scene that is already loaded is left alone
            // and a warning is logged.
            if (SceneManager.GetSceneByName(SceneToLoad).isLoaded)
            {
                Logger.LogWarning($"Scene {SceneToLoad} already loaded, skipping load");
                return;
            }
            if (isLoading)
            {
                return;
            }
            isLoading = true;
            // Tracks whether an intro has played without its matching outro, so the catch block
            // can close a transition that a failed load left open.
            bool introRan = false;
            try
            {
                if (loaderAnimation != null)
                {
                    await loaderAnimation.Animate();
                }
                if(settings.transitionEnabled) await transitioner.Intro();
                introRan = settings.transitionEnabled;
                if (string.IsNullOrEmpty(AncestorContextContractOrSceneName))
                {
                    await loader.LoadSceneAsync(SceneToLoad, Parameters, Relationship, settings.extraBindings);
                }
                else
                {
                    await loader.LoadSceneInAncestorContext(AncestorContextContractOrSceneName, SceneToLoad, Parameters, Relationship, settings.extraBindings);
                }
                // Cleared before Outro so that an exception thrown by Outro itself doesn't trigger
                // a second Outro in the catch block.
                introRan = false;
                if(settings.transitionEnabled) await transitioner.Outro();
                IsLoaded = true;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                if (introRan) await transitioner.Outro();
            }
            finally
            {
                // Reset in finally so a failed load can be retried.
                isLoading = false;
            }
        }

        public enum LoadEvent
        {
            None,
            Awake,
            Start,
            Escape
        }
    }

}
