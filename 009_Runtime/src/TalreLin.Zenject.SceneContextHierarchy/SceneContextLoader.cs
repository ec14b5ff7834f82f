/*
 * Loads a scene through Unity's SceneManager and chooses which existing Zenject container the new
 * SceneContext inherits from. LoadSceneAsync picks a parent context from the relationship, and the
 * serialized Settings can override it when the scene has a parent contract. It then puts the
 * parents and extra install callbacks into SceneContext's static fields, loads the scene and waits
 * a few frames so the new context has installed before resolving that context's own loader. The
 * returned loader belongs to the new scene, so further loads chain from it. A decorator wraps any
 * loader to make the loaded scene active afterwards.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using ModestTree;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityObject = UnityEngine.Object;
using Object = System.Object;
using TalreLin.SceneFieldUtility;
using Zenject;
using Type = System.Type;
using AsyncOperation = UnityEngine.AsyncOperation;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public partial class SceneContextLoader : ISceneContextLoader
    {
        /// <summary>
        /// Never null after construction: a missing Settings binding is replaced by an empty one,
        /// so every scene then keeps its requested relationship.
        /// </summary>
        private readonly Settings settings;
        public SceneContext Context { get; }
        public SceneContextRegistry Registry { get; }

        /// <summary>
        /// Context may be null because it is injected optionally.
        /// </summary>
        public SceneContextLoader([InjectOptional] SceneContext context, SceneContextRegistry registry, Settings settings = null)
        {
            Context = context;
            Registry = registry;
            this.settings = settings ?? new Settings();
        }

        public async UniTask<ISceneContextLoader> LoadSceneAsync(string sceneName, LoadSceneParameters parameters, LoadSceneRelationship relationship = LoadSceneRelationship.None, Action<DiContainer> extraBindings = null, Action<DiContainer> extraBindingsLate = null, Action<AsyncOperation> customOperation = null)
        {
            // The requested mode is kept here because parameters.loadSceneMode is overwritten
            // below once the parent context is known.
            LoadSceneMode mode = parameters.loadSceneMode;

            SceneContext parentContainerContext = null;
            // Child inherits from this loader's context, Sibling from that context's parent, and
            // None from no scene context at all.
            switch (relationship)
            {
                case LoadSceneRelationship.Child:
                    parentContainerContext = Context;
                    break;
                case LoadSceneRelationship.Sibling:
                    parentContainerContext = Context.GetParentContext(Registry);
                    break;
                case LoadSceneRelationship.None:
                    parentContainerContext = null;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(relationship));
            }

            // Container parents use the relationship after the Settings override, while
            // parentContainerContext above still follows the caller's relationship.
            PrepareForLoadScene(GetLoadSceneRelationshipPatch(sceneName, relationship), extraBindings, extraBindingsLate);
            
            // CleanContext is awaited with the requested mode and the chosen parent before
            // anything is loaded.
            await CleanContext(mode, parentContainerContext);
            await UniTask.WaitForEndOfFrame(); // wait for TickableManager to finish the last Tick calls
           
            // Unity's implicit bool is true for a live parent context, so any load with a parent
            // is forced to Additive and the parent scene stays loaded; for example Child with
            // Single becomes Additive, while None keeps Single.
            parameters.loadSceneMode = parentContainerContext ? LoadSceneMode.Additive : mode;
            var operation = SceneManager.LoadSceneAsync(sceneName, parameters);
            // The callback receives the AsyncOperation before it is awaited, so callers can
            // configure or observe it while loading runs.
            customOperation?.Invoke(operation);
            await operation; // wait for scene to be loaded
            await UniTask.Yield(); // wait for ZenjectManager.Awake
            await UniTask.Yield(); // wait for  SceneContext.Awake
            await UniTask.Yield(); // wait for  SceneContext.Start => InstallSceneBindings
            // The new scene's container resolves its own SceneContextLoader, whose Context is that
            // scene's context, so the result is the handle for loading children or siblings of the
            // new scene; the scene must have registered a SceneContext by this point.
            var sceneContext = Registry.GetContainerForScene(SceneManager.GetSceneByName(sceneName));
            var loader = sceneContext.Resolve<SceneContextLoader>();
            return loader;
        }

        public async UniTask UnloadSceneAsync(string sceneName)
        {
            await SceneManager.UnloadSceneAsync(sceneName);
        }

        public async UniTask UnloadSceneAsync(string sceneName, UnloadSceneOptions unloadSceneOptions)
        {
            await SceneManager.UnloadSceneAsync(sceneName, unloadSceneOptions);
        }

        /// <summary>
        /// Scenes listed in Settings with a non-empty parent contract get no parent containers
        /// whatever relationship was requested; all other scenes keep it.
        /// </summary>
        private LoadSceneRelationship GetLoadSceneRelationshipPatch(string scene, LoadSceneRelationship relationship)
        {
            if (settings.HasParentContract(scene))
            {
                return LoadSceneRelationship.None;
            }
            return relationship;
        }

        /// <summary>
        /// Writes static SceneContext fields that Zenject reads when the next scene context
        /// initializes, so this must run just before the load, and two loads must not interleave
        /// here.
        /// </summary>
        private void PrepareForLoadScene(LoadSceneRelationship containerMode, Action<DiContainer> extraBindings, Action<DiContainer> extraBindingsLate)
        {
            switch (containerMode)
            {
                case LoadSceneRelationship.None:
                    SceneContext.ParentContainers = null;
                    break;

                case LoadSceneRelationship.Child:
                    // A context without a container yields no parents, not a one-element array
                    // holding null.
                    SceneContext.ParentContainers = Context.Container == null ? null : new[] { Context.Container };
                    break;

                default:
                    Assert.IsNotNull(Context.Container, "Cannot use LoadSceneRelationship.Sibling when loading scenes from ProjectContext");
                    Assert.IsEqual(containerMode, LoadSceneRelationship.Sibling);
                    // Sibling reuses this container's own parents, so the new scene hangs off the
                    // same parents as the current one.
                    SceneContext.ParentContainers = Context.Container.ParentContainers;
                    break;
            }
            // Both callbacks are assigned even when null, which clears any left by a previous
            // load.
            SceneContext.ExtraBindingsInstallMethod = extraBindings;
            SceneContext.ExtraBindingsLateInstallMethod = extraBindingsLate;
        }

        /// <summary>
        /// Scene Context hierarchy settings.
        /// Defines the hierarchy structure as map of scene contracts.
        /// </summary>
        [Serializable]
        public class Settings : ISerializationCallbackReceiver
        {
            /// <summary>
            /// Edited in the inspector; lookups go through sceneSettingsMap, which only
            /// OnAfterDeserialize fills.
            /// </summary>
            [SerializeField] public List<SceneSettings> scenes = new List<SceneSettings>();

            private Dictionary<string, SceneSettings> sceneSettingsMap = new Dictionary<string, SceneSettings>();

            public bool HasParentContract(string scene)
            {
                // Returns false for unlisted scenes and for entries whose parentContract is null
                // or empty.
                return sceneSettingsMap.TryGetValue(scene, out var settings) && string.IsNullOrEmpty(settings.parentContract) == false;
            }

            public Scene GetSceneWithContract(string scene)
            {
                if (sceneSettingsMap.TryGetValue(scene, out var settings))
                {
                    // An unlisted name yields the default Scene.
                    return settings.scene.Scene;
                }
                return default;
            }

            public void OnBeforeSerialize()
            {
            }

            public void OnAfterDeserialize()
            {
                // The null checks recover a list or map missing after deserialization; the map is
                // rebuilt from scratch each time, keyed by each entry's scene, so for duplicate
                // scenes the last entry wins.
                scenes = scenes ?? new List<SceneSettings>();
                sceneSettingsMap = sceneSettingsMap ?? new Dictionary<string, SceneSettings>();
                sceneSettingsMap.Clear();
                foreach (var s in scenes)
                {
                    sceneSettingsMap[s.scene] = s;
                }
            }

            [Serializable]
            public class SceneSettings
            {
                public SceneField scene;
                public string contract;
                public string parentContract;
            }
        }
    }

    /// <summary>
    /// Forwards every call to the wrapped loader; after a successful load it makes the loaded scene
    /// active, and for the ScHub and StagePlayer scenes it also awaits
    /// Resources.UnloadUnusedAssets.
    /// </summary>
    public class SceneContextLoaderSetActiveSceneDecorator : ISceneContextLoader
    {
        readonly ISceneContextLoader self;

        public SceneContext Context => self.Context;
        public SceneContextRegistry Registry => self.Registry;

        public SceneContextLoaderSetActiveSceneDecorator(ISceneContextLoader self)
        {
            this.self = self;
        }

        public async UniTask<ISceneContextLoader> LoadSceneAsync(string sceneName, LoadSceneParameters parameters, LoadSceneRelationship relationship = LoadSceneRelationship.None, Action<DiContainer> extraBindings = null, Action<DiContainer> extraBindingsLate = null, Action<AsyncOperation> customOperation = null)
        {
            var loader = await self.LoadSceneAsync(sceneName, parameters, relationship, extraBindings, extraBindingsLate, customOperation);
            // Runs only after the inner load has returned, so the scene is already loaded and can
            // be found by name.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
            switch (sceneName)
            {
                case "ScHub":
                case "StagePlayer":
                    await Resources.UnloadUnusedAssets();
                    break;
            }
            return loader;
        }

        public UniTask UnloadSceneAsync(string sceneName)
        {
            return self.UnloadSceneAsync(sceneName);
        }

        public UniTask UnloadSceneAsync(string sceneName, UnloadSceneOptions unloadSceneOptions)
        {
            return self.UnloadSceneAsync(sceneName, unloadSceneOptions);
        }
    }
}
