// Part of the stand-in for Zenject: the contexts (project, scene), their kernel and the registry of scene contexts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    /// <summary>A container with its installers; the component is also the kernel: Start initializes, Update ticks, OnDestroy disposes.</summary>
    public abstract class Context : MonoBehaviour
    {
        [SerializeField] List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();
        [SerializeField] List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        List<InstallerBase> normalInstallers = new List<InstallerBase>();

        /// <summary>
        /// The managers are held by the context itself, which then ticks and disposes them from its
        /// own Update and OnDestroy. Zenject instead adds a separate kernel component (SceneKernel
        /// or ProjectKernel) to the context's object, and that component does this work.
        /// </summary>
        InitializableManager initializables;
        TickableManager tickables;
        DisposableManager disposables;
        bool started;
        bool initialized;

        public abstract DiContainer Container { get; }

        public IEnumerable<MonoInstaller> Installers
        {
            get => _monoInstallers;
            set => _monoInstallers = value?.ToList() ?? new List<MonoInstaller>();
        }

        public IEnumerable<ScriptableObjectInstaller> ScriptableObjectInstallers
        {
            get => _scriptableObjectInstallers;
            set => _scriptableObjectInstallers = value?.ToList() ?? new List<ScriptableObjectInstaller>();
        }

        public IEnumerable<InstallerBase> NormalInstallers
        {
            get => normalInstallers;
            set => normalInstallers = value?.ToList() ?? new List<InstallerBase>();
        }

        public void AddNormalInstaller(InstallerBase installer) => normalInstallers.Add(installer);

        protected void BindKernel()
        {
            Container.Bind<InitializableManager>().AsSingle().NonLazy();
            Container.Bind<TickableManager>().AsSingle().NonLazy();
            Container.Bind<DisposableManager>().AsSingle().NonLazy();
        }

        /// <summary>Binds the components that the ZenjectBinding components under the roots name, before the installers run.</summary>
        protected void InstallZenjectBindings(IEnumerable<GameObject> roots)
        {
            foreach (ZenjectBinding binding in roots.SelectMany(r => r.GetComponentsInChildren<ZenjectBinding>(true)))
            {
                foreach (Component component in binding.Components.Where(c => c != null))
                {
                    Type type = component.GetType();
                    IEnumerable<Type> types = binding.BindType switch
                    {
                        ZenjectBinding.BindTypes.AllInterfaces => type.GetInterfaces(),
                        ZenjectBinding.BindTypes.AllInterfacesAndSelf => type.GetInterfaces().Append(type),
                        _ => new[] { type },
                    };
                    Container.Bind(types.ToArray()).FromInstance(component);
                }
            }
        }

        /// <summary>
        /// Only the normal, scriptable-object and mono installers run here, in that order.
        /// Zenject's context also runs the installers given by type and the installer prefabs,
        /// which this stub has no lists for.
        /// </summary>
        protected void InstallInstallers()
        {
            foreach (InstallerBase installer in normalInstallers.Where(i => i != null && i.IsEnabled).ToList())
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (ScriptableObjectInstaller installer in _scriptableObjectInstallers.Where(i => i).ToList())
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (MonoInstaller installer in _monoInstallers.Where(i => i && i.IsEnabled).ToList())
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
        }

        /// <summary>Queues every MonoBehaviour under the roots (inactive ones too) for injection, but contexts and installers.</summary>
        protected void QueueForInject(IEnumerable<GameObject> roots)
        {
            foreach (MonoBehaviour behaviour in roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)))
            {
                if (!(behaviour is Context) && !(behaviour is MonoInstaller)) Container.QueueForInject(behaviour);
            }
        }

        /// <summary>Resolves the roots and takes the kernel's managers; initializes at once if Start already ran.</summary>
        protected void ResolveRoots()
        {
            Container.ResolveRoots();
            initializables = Container.Resolve<InitializableManager>();
            tickables = Container.Resolve<TickableManager>();
            disposables = Container.Resolve<DisposableManager>();
            if (started) InitializeKernel();
        }

        internal void InitializeKernel()
        {
            if (initialized || initializables == null) return;
            initialized = true;
            initializables.Initialize();
        }

        protected virtual void Start()
        {
            started = true;
            InitializeKernel();
        }

        protected virtual void Update()
        {
            if (initialized) tickables.Update();
        }

        protected virtual void LateUpdate()
        {
            if (initialized) tickables.LateUpdate();
        }

        protected virtual void FixedUpdate()
        {
            if (initialized) tickables.FixedUpdate();
        }

        protected virtual void OnDestroy() => disposables?.Dispose();
    }

    /// <summary>The application-wide context: created on first use, kept across scene loads; every scene context's default parent.</summary>
    public class ProjectContext : Context
    {
        public const string ProjectContextResourcePath = "ProjectContext";

        static ProjectContext instance;
        DiContainer container;

        public override DiContainer Container => container;

        public static bool HasInstance => instance != null;

        public static ProjectContext Instance
        {
            get
            {
                EnsureIsInitialized();
                return instance;
            }
        }

        /// <summary>Creates the project context if there is none (from the "ProjectContext" resource prefab if there is one) and installs it.</summary>
        public static void EnsureIsInitialized()
        {
            if (instance == null) Create();
            instance.Install();
        }

        static void Create()
        {
            var prefab = Resources.Load<GameObject>(ProjectContextResourcePath);
            bool active = prefab == null || prefab.activeSelf;
            GameObject gameObject;
            if (prefab != null)
            {
                prefab.SetActive(false);
                try { gameObject = Instantiate(prefab); }
                finally { prefab.SetActive(active); }
                gameObject.name = "ProjectContext";
            }
            else
            {
                gameObject = new GameObject("ProjectContext");
                gameObject.SetActive(false);
                gameObject.AddComponent<ProjectContext>();
            }
            instance = gameObject.GetComponent<ProjectContext>();
            if (instance == null) throw new ZenjectException($"The '{ProjectContextResourcePath}' resource has no ProjectContext component.");
            DontDestroyOnLoad(gameObject);
            instance.Install();
            gameObject.SetActive(active);
        }

        // A ProjectContext that the host adds itself becomes the instance; it installs on first use or at Start.
        void Awake()
        {
            if (instance == null) instance = this;
            else if (instance != this) Debug.LogWarning("A second ProjectContext was created; the first one stays in use.");
            if (instance == this && transform.parent == null) DontDestroyOnLoad(gameObject);
        }

        void Install()
        {
            if (container != null) return;
            container = new DiContainer();
            BindKernel();
            container.Bind<ProjectContext>().FromInstance(this);
            container.Bind<SceneContextRegistry>().AsSingle();
            InstallZenjectBindings(new[] { gameObject });
            InstallInstallers();
            QueueForInject(new[] { gameObject });
            ResolveRoots();
        }

        protected override void Start()
        {
            Install();
            base.Start();
        }
    }

    /// <summary>A scene's context: in Awake (first of the scene, execution order -9999) it installs and injects the scene's objects.</summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        [SerializeField] bool _autoRun = true;
        [SerializeField] List<string> _contractNames = new List<string>();
        [SerializeField] List<string> _parentContractNames = new List<string>();

        DiContainer container;
        SceneContextRegistry registry;

        /// <summary>Parents for the next scene context that runs (consumed by it); null means the contract parents or the project context.</summary>
        public static IEnumerable<DiContainer> ParentContainers { get; set; }

        /// <summary>Installs run by the next scene context that runs (then reset to null): before, amid and after its installers.</summary>
        public static Action<DiContainer> ExtraBindingsEarlyInstallMethod;
        public static Action<DiContainer> ExtraBindingsInstallMethod;
        public static Action<DiContainer> ExtraBindingsLateInstallMethod;

        public override DiContainer Container => container;

        public bool HasResolved { get; private set; }

        public bool autoRun
        {
            get => _autoRun;
            set => _autoRun = value;
        }

        public IEnumerable<string> ContractNames
        {
            get => _contractNames;
            set => _contractNames = value?.ToList() ?? new List<string>();
        }

        public IEnumerable<string> ParentContractNames
        {
            get => _parentContractNames;
            set => _parentContractNames = value?.ToList() ?? new List<string>();
        }

        void Awake()
        {
            if (_autoRun) Run();
        }

        public void Run()
        {
            if (container != null) return;
            ProjectContext.EnsureIsInitialized();
            Action<DiContainer> early = ExtraBindingsEarlyInstallMethod, normal = ExtraBindingsInstallMethod, late = ExtraBindingsLateInstallMethod;
            ExtraBindingsEarlyInstallMethod = ExtraBindingsInstallMethod = ExtraBindingsLateInstallMethod = null;
            IEnumerable<DiContainer> parents = ParentContainers;
            ParentContainers = null;

            registry = ProjectContext.Instance.Container.Resolve<SceneContextRegistry>();
            container = new DiContainer(ChooseParents(parents));
            registry.Add(this);
            BindKernel();
            container.Bind<SceneContext>().FromInstance(this);
            early?.Invoke(container);
            normal?.Invoke(container);
            InstallZenjectBindings(gameObject.scene.GetRootGameObjects());
            InstallInstallers();
            late?.Invoke(container);
            QueueForInject(gameObject.scene.GetRootGameObjects());
            ResolveRoots();
            HasResolved = true;
        }

        IEnumerable<DiContainer> ChooseParents(IEnumerable<DiContainer> given)
        {
            if (given != null && given.Any(c => c != null)) return given;
            if (_parentContractNames.Count == 0) return new[] { ProjectContext.Instance.Container };
            List<DiContainer> found = registry.SceneContexts
                .Where(c => c != this && c.Container != null && c.ContractNames.Intersect(_parentContractNames).Any())
                .Select(c => c.Container)
                .ToList();
            if (found.Count == 0)
            {
                throw new ZenjectException($"The SceneContext of scene '{gameObject.scene.name}' found no loaded scene with contract '{string.Join("', '", _parentContractNames)}'.");
            }
            return found;
        }

        protected override void Start()
        {
            if (ProjectContext.HasInstance) ProjectContext.Instance.InitializeKernel();
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            registry?.Remove(this);
        }
    }

    /// <summary>The scene contexts that are running, by scene (bound in the project context).</summary>
    public class SceneContextRegistry
    {
        readonly List<SceneContext> contexts = new List<SceneContext>();

        public IEnumerable<SceneContext> SceneContexts => contexts.Where(c => c != null).ToList();

        public void Add(SceneContext context)
        {
            if (!contexts.Any(c => ReferenceEquals(c, context))) contexts.Add(context);
        }

        public void Remove(SceneContext context) => contexts.RemoveAll(c => ReferenceEquals(c, context));

        public SceneContext TryGetSceneContextForScene(Scene scene) => SceneContexts.FirstOrDefault(c => c.gameObject.scene == scene);

        public SceneContext TryGetSceneContextForScene(string name) => SceneContexts.FirstOrDefault(c => c.gameObject.scene.name == name);

        public SceneContext GetSceneContextForScene(Scene scene) =>
            TryGetSceneContextForScene(scene) ?? throw new ZenjectException($"No SceneContext is running for scene '{scene.name}'.");

        public SceneContext GetSceneContextForScene(string name) =>
            TryGetSceneContextForScene(name) ?? throw new ZenjectException($"No SceneContext is running for scene '{name}'.");

        public DiContainer TryGetContainerForScene(Scene scene)
        {
            if (ProjectContext.HasInstance && ProjectContext.Instance.gameObject.scene == scene) return ProjectContext.Instance.Container;
            return TryGetSceneContextForScene(scene)?.Container;
        }

        public DiContainer GetContainerForScene(Scene scene) =>
            TryGetContainerForScene(scene) ?? throw new ZenjectException($"Unable to find a DiContainer for scene '{scene.name}'.");
    }
}

namespace Zenject
{
    /// <summary>Binds components of a context's objects, as set in the scene or prefab.</summary>
    public class ZenjectBinding : MonoBehaviour
    {
        public enum BindTypes { Self, AllInterfaces, AllInterfacesAndSelf }

        /// <summary>
        /// Each component here binds with no identifier, in the container of the context that
        /// installs it. Zenject's ZenjectBinding also has an identifier and a context field to
        /// choose these, which this stub lacks.
        /// </summary>
        [SerializeField] Component[] _components = new Component[0];
        [SerializeField] BindTypes _bindType = BindTypes.Self;

        public Component[] Components
        {
            get => _components;
            set => _components = value;
        }

        public BindTypes BindType
        {
            get => _bindType;
            set => _bindType = value;
        }
    }
}
