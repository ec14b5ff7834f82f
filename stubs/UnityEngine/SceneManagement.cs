// Stand-in for Unity's SceneManagement: scenes are loaded by name from the builders that the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int nextHandle;

        public readonly int handle = ++nextHandle;
        public string name;
        public bool isLoaded;
    }

    internal static class SceneState
    {
        internal static readonly Dictionary<string, Action> Builders = new();
        internal static readonly List<SceneData> Loaded = new();
        internal static SceneData Active;
        internal static SceneData Building;
        internal static SceneData DontDestroyOnLoad;
        static readonly List<(string name, LoadSceneParameters parameters, AsyncOperation operation)> pending = new();

        internal static void Reset()
        {
            Loaded.Clear();
            pending.Clear();
            Building = null;
            DontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            Active = new SceneData { name = "", isLoaded = true };
            Loaded.Add(Active);
        }

        internal static AsyncOperation Queue(string name, LoadSceneParameters parameters)
        {
            var operation = new AsyncOperation();
            pending.Add((name, parameters, operation));
            return operation;
        }

        internal static void ProcessLoads()
        {
            foreach (var load in pending.Where(p => p.operation.allowSceneActivation).ToList())
            {
                pending.Remove(load);
                LoadNow(load.name, load.parameters);
                load.operation.Complete();
            }
            foreach (var load in pending) load.operation.progress = 0.9f;
        }

        internal static SceneData LoadNow(string name, LoadSceneParameters parameters)
        {
            if (parameters.loadSceneMode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in Loaded.ToList()) Unload(loaded);
            }
            var scene = new SceneData { name = name };
            Loaded.Add(scene);
            // activeSceneChanged is not raised here, though Unity raises it when a single-mode
            // load makes the new scene active.
            if (parameters.loadSceneMode == LoadSceneMode.Single || Active == null) Active = scene;
            SceneData outer = Building;
            Building = scene;
            try
            {
                // A name with no registered builder still loads, as an empty scene, whereas Unity
                // refuses, with an error, a scene that is missing from the build settings.
                if (Builders.TryGetValue(name, out Action build)) Engine.BuildScene(build);
                else Debug.Log($"Scene '{name}' has no stand-in: it loads empty.");
            }
            finally
            {
                Building = outer;
            }
            scene.isLoaded = true;
            SceneManager.RaiseLoaded(new Scene(scene), parameters.loadSceneMode);
            return scene;
        }

        internal static void Unload(SceneData scene)
        {
            Engine.UnloadSceneObjects(scene);
            scene.isLoaded = false;
            Loaded.Remove(scene);
            if (Active == scene) Active = Loaded.FirstOrDefault();
            SceneManager.RaiseUnloaded(new Scene(scene));
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData data;

        internal Scene(SceneData data) => this.data = data;

        internal SceneData Data => data;
        public int handle => data?.handle ?? 0;
        public string name => data?.name;
        public string path => data == null ? null : $"Assets/Scenes/{data.name}.unity";
        public bool isLoaded => data?.isLoaded ?? false;
        /// <summary>
        /// This is always -1, the value Unity gives only for a scene that is not in the build
        /// settings.
        /// </summary>
        public int buildIndex => -1;
        public int rootCount => GetRootGameObjects().Length;

        public bool IsValid() => data != null;

        public GameObject[] GetRootGameObjects()
        {
            SceneData scene = data;
            return Engine.SceneObjects().Where(go => go.sceneData == scene && go.transform.parent == null).ToArray();
        }

        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object obj) => obj is Scene other && Equals(other);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }

    [Flags]
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LocalPhysicsMode localPhysicsMode;

        public LoadSceneParameters(LoadSceneMode mode)
        {
            loadSceneMode = mode;
            localPhysicsMode = LocalPhysicsMode.None;
        }

        public LoadSceneParameters(LoadSceneMode mode, LocalPhysicsMode physicsMode)
        {
            loadSceneMode = mode;
            localPhysicsMode = physicsMode;
        }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => SceneState.Loaded.Count;

        public static Scene GetActiveScene() => new(SceneState.Active);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene previous = GetActiveScene();
            SceneState.Active = scene.Data;
            if (previous != scene) activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new(SceneState.Loaded[index]);

        public static Scene[] GetAllScenes() => SceneState.Loaded.Select(s => new Scene(s)).ToArray();

        public static Scene GetSceneByName(string name) => new(SceneState.Loaded.FirstOrDefault(s => s.name == name));

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => SceneState.Queue(sceneName, new LoadSceneParameters(mode));

        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters)
        {
            SceneState.Queue(sceneName, parameters);
            // The returned Scene is default, so IsValid gives false, whereas Unity returns the
            // scene that is being loaded.
            return default;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => SceneState.Queue(sceneName, new LoadSceneParameters(mode));

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => SceneState.Queue(sceneName, parameters);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene, UnloadSceneOptions.None);

        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => UnloadSceneAsync(GetSceneByName(sceneName), options);

        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            if (!scene.isLoaded || SceneState.Loaded.Count <= 1) return null;
            var operation = new AsyncOperation();
            // The scene is unloaded and the operation completed within this call, whereas Unity
            // unloads over later frames.
            SceneState.Unload(scene.Data);
            operation.Complete();
            return operation;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
    }
}
