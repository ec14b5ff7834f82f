// The Unity engine stand-in's frame loop and its host interface: what the Unity player does around the game's code.
// Not a Unity API: the start (start/) and the tests boot the engine and run frames through `Host`.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.LowLevel;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static MainThreadContext context;

        /// <summary>Simulated seconds per frame: runs are repeatable whatever the machine's speed.</summary>
        public static float FrameTime { get; set; } = 1f / 60f;

        /// <summary>Resets the engine, then does what the player does at launch: the main thread's context, the player loop,
        /// the [RuntimeInitializeOnLoadMethod] methods, and the first scene if one is named (after beforeSceneLoad).
        /// The registered scenes and resources stay.</summary>
        public static void Boot(string firstScene = null, Action beforeSceneLoad = null)
        {
            Engine.Reset();
            SceneState.Reset();
            Time.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            Application.Reset();
            AndroidJavaObject.Reset();
            Input.Reset();
            Physics.Reset();
            Screen.Reset();
            Purchasing.StandardPurchasingModule.Reset();
            Localization.Settings.LocalizationSettings.Reset();
            // One context and one player loop for the process, as in a player: what UniTask captured and inserted at the first boot stays.
            context ??= new MainThreadContext();
            context.MainThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
            if (LowLevel.PlayerLoop.GetCurrentPlayerLoop().subSystemList == null) LowLevel.PlayerLoop.SetPlayerLoop(LowLevel.PlayerLoop.GetDefaultPlayerLoop());
            RuntimeInitialize(t => t != RuntimeInitializeLoadType.AfterSceneLoad);
            beforeSceneLoad?.Invoke();
            if (firstScene != null) SceneState.LoadNow(firstScene, new LoadSceneParameters(LoadSceneMode.Single));
            RuntimeInitialize(t => t == RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void RuntimeInitialize(Func<RuntimeInitializeLoadType, bool> when)
        {
            var methods = new List<(RuntimeInitializeLoadType, MethodInfo)>();
            foreach (Assembly assembly in LoadedAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (MethodInfo method in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                {
                    var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribute != null && when(attribute.loadType)) methods.Add((attribute.loadType, method));
                }
            }
            foreach ((RuntimeInitializeLoadType _, MethodInfo method) in methods.OrderByDescending(m => m.Item1))
            {
                try { method.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        static IEnumerable<Assembly> LoadedAssemblies()
        {
            var seen = new Dictionary<string, Assembly>();
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (pending.Count > 0)
            {
                Assembly assembly = pending.Dequeue();
                string name = assembly.GetName().Name;
                if (seen.ContainsKey(name) || name.StartsWith("System") || name.StartsWith("Microsoft") || name == "netstandard" || name == "mscorlib") continue;
                seen[name] = assembly;
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    if (seen.ContainsKey(reference.Name) || reference.Name.StartsWith("System")) continue;
                    try { pending.Enqueue(Assembly.Load(reference)); }
                    catch (Exception) { }
                }
            }
            return seen.Values;
        }

        /// <summary>Runs one frame: every system of the current player loop, in order. Web work in flight (requests,
        /// the browser's fetch) is first let finish, up to 10 s of real time, so that a frame sees what a player would
        /// see a moment later.</summary>
        public static void RunFrame()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (pendingWork > 0 && clock.Elapsed.TotalSeconds < 10)
            {
                context?.Pump();
                Thread.Sleep(1);
            }
            Run(LowLevel.PlayerLoop.GetCurrentPlayerLoop());
        }

        static int pendingWork;

        static readonly Dictionary<string, Uri> hosts = new();

        /// <summary>Like a hosts file: the web requests to this host name go to the given address instead (a loopback stand-in).</summary>
        public static void MapHost(string hostName, string address) => hosts[hostName] = new Uri(address);

        internal static string Resolve(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !hosts.TryGetValue(uri.Host, out Uri address)) return url;
            return new UriBuilder(uri) { Scheme = address.Scheme, Host = address.Host, Port = address.Port }.Uri.ToString();
        }

        /// <summary>Web work that runs off the main thread: begun, and ended before its result is posted.</summary>
        internal static void BeginWork() => Interlocked.Increment(ref pendingWork);

        internal static void EndWork() => Interlocked.Decrement(ref pendingWork);

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        static void Run(PlayerLoopSystem system)
        {
            system.updateDelegate?.Invoke();
            if (system.subSystemList == null) return;
            foreach (PlayerLoopSystem subSystem in system.subSystemList) Run(subSystem);
        }

        /// <summary>What a scene holds: the start and the tests register a builder for each scene name the code loads.</summary>
        public static void RegisterScene(string name, Action build) => SceneState.Builders[name] = build;

        /// <summary>Builds an asset, such as a prefab: its objects belong to no scene and get no messages.</summary>
        public static T Asset<T>(Func<T> build) where T : Object
        {
            bool outer = Engine.BuildingAsset;
            Engine.BuildingAsset = true;
            try { return build(); }
            finally { Engine.BuildingAsset = outer; }
        }

        /// <summary>Makes an object that has no file (a prefab) loadable through Resources.Load.</summary>
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        public static Scene DontDestroyOnLoadScene => new(SceneState.DontDestroyOnLoad);

        /// <summary>The key is down during the next frame, released in the frame after.</summary>
        public static void PressKey(KeyCode key) => Input.Press(key);

        /// <summary>Fingers touching the screen at these points, all at once (e.g. the four-finger cheat).</summary>
        public static void Touch(params Vector2[] positions)
        {
            foreach (Vector2 position in positions) Input.Touch(position);
        }

        /// <summary>A finger down at the first screen point in the next frame, moved in a straight line to the second over the
        /// frames that follow, lifted there in the frame after.</summary>
        public static void Drag(Vector2 from, Vector2 to, int frames = 10)
        {
            var path = new Vector2[frames + 1];
            for (int i = 0; i <= frames; i++) path[i] = Vector2.Lerp(from, to, (float)i / frames);
            Input.Touch(path);
        }

        /// <summary>A finger down at the path's first screen point in the next frame, at each next point a frame later (e.g. a
        /// digit written with the finger), lifted at the last in the frame after.</summary>
        public static void Stroke(params Vector2[] path) => Input.Touch(path);

        /// <summary>The mouse pressed at the path's first screen point in the next frame, at each next point a frame later,
        /// released at the last in the frame after; no touches.</summary>
        public static void Mouse(params Vector2[] path) => Input.Mouse(path);

        /// <summary>True while a finger the host put down has not lifted yet.</summary>
        public static bool Touching => Input.Touching;

        /// <summary>Where the main camera shows the object: the centre of its collider (its own or its children's), else its position.</summary>
        public static Vector2? ScreenPoint(GameObject target)
        {
            Camera camera = Camera.main;
            if (camera == null) return null;
            Collider collider = target.GetComponent<Collider>() ?? target.GetComponentInChildren<Collider>();
            return camera.WorldToScreenPoint(collider != null ? collider.bounds.center : target.transform.position);
        }

        /// <summary>The OS hands the application a deep link: before the code reads it, the launch URL; later, a link while running.</summary>
        public static void OpenDeepLink(string url) => Application.ActivateDeepLink(url);

        /// <summary>The build runs on this platform (e.g. Android, to see what a phone opens).</summary>
        public static void SetPlatform(RuntimePlatform platform) => Application.platform = platform;

        /// <summary>The device goes offline or online again.</summary>
        public static void SetOnline(bool online) => Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static void Pause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);

        public static void Focus(bool focused) => Engine.Broadcast("OnApplicationFocus", focused);

        /// <summary>The player quits: OnApplicationQuit, then every object is destroyed (OnDisable, OnDestroy), as Unity does.</summary>
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Application.RaiseQuitting();
            Engine.DestroyAll();
        }

        internal static void PumpMainThread() => context?.Pump();

        internal static void AdvanceTime() => Time.Advance(FrameTime);

        internal static void FixedUpdate()
        {
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Engine.ForEachActive("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Engine.Coroutines.Tick(CoroutinePhase.FixedUpdate);
            }
        }

        // The main thread's SynchronizationContext, pumped once a frame like Unity's.
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();

            public int MainThreadId { get; set; }

            public override SynchronizationContext CreateCopy() => this;

            public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue((callback, state));

            public override void Send(SendOrPostCallback callback, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == MainThreadId)
                {
                    callback(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Post(_ => { try { callback(state); } finally { done.Set(); } }, null);
                done.Wait();
            }

            public void Pump()
            {
                for (int count = queue.Count; count > 0 && queue.TryDequeue(out var item); count--)
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4 }
}

namespace UnityEngine.LowLevel
{
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();

        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;
        public IntPtr updateFunction;
        public IntPtr loopConditionFunction;

        public override string ToString() => type?.Name;
    }

    public static class PlayerLoop
    {
        static PlayerLoopSystem current;

        public static PlayerLoopSystem GetCurrentPlayerLoop() => current;

        public static void SetPlayerLoop(PlayerLoopSystem loop) => current = loop;

        public static PlayerLoopSystem GetDefaultPlayerLoop()
        {
            static PlayerLoopSystem System<T>(PlayerLoopSystem.UpdateFunction update = null) => new() { type = typeof(T), updateDelegate = update };
            static PlayerLoopSystem Phase<T>(params PlayerLoopSystem[] systems) => new() { type = typeof(T), subSystemList = systems };

            return new PlayerLoopSystem
            {
                subSystemList = new[]
                {
                    Phase<UnityEngine.PlayerLoop.TimeUpdate>(System<UnityEngine.PlayerLoop.TimeUpdate.WaitForLastPresentationAndUpdateTime>(Host.AdvanceTime)),
                    Phase<UnityEngine.PlayerLoop.Initialization>(),
                    Phase<UnityEngine.PlayerLoop.EarlyUpdate>(
                        System<UnityEngine.PlayerLoop.EarlyUpdate.UpdatePreloading>(SceneState.ProcessLoads),
                        System<UnityEngine.PlayerLoop.EarlyUpdate.UpdateInputManager>(Input.NextFrame)),
                    Phase<UnityEngine.PlayerLoop.FixedUpdate>(System<UnityEngine.PlayerLoop.FixedUpdate.ScriptRunBehaviourFixedUpdate>(Host.FixedUpdate)),
                    Phase<UnityEngine.PlayerLoop.PreUpdate>(System<UnityEngine.PlayerLoop.PreUpdate.SendMouseEvents>(Input.SendMouseEvents)),
                    Phase<UnityEngine.PlayerLoop.Update>(
                        System<UnityEngine.PlayerLoop.Update.ScriptRunBehaviourUpdate>(Engine.RunStartAndUpdate),
                        System<UnityEngine.PlayerLoop.Update.ScriptRunDelayedDynamicFrameRate>(() => Engine.Coroutines.Tick(CoroutinePhase.Update)),
                        System<UnityEngine.PlayerLoop.Update.ScriptRunDelayedTasks>(Host.PumpMainThread)),
                    Phase<UnityEngine.PlayerLoop.PreLateUpdate>(System<UnityEngine.PlayerLoop.PreLateUpdate.ScriptRunBehaviourLateUpdate>(() => Engine.ForEachActive("LateUpdate"))),
                    Phase<UnityEngine.PlayerLoop.PostLateUpdate>(
                        System<UnityEngine.PlayerLoop.PostLateUpdate.PlayerSendFrameComplete>(() =>
                        {
                            GUI.BeginPass();
                            Engine.ForEachActive("OnGUI");
                            Engine.Coroutines.Tick(CoroutinePhase.EndOfFrame);
                        }),
                        System<UnityEngine.PlayerLoop.PostLateUpdate.ScriptRunDelayedDestroy>(Engine.ProcessDestroyQueue)),
                },
            };
        }
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct TimeUpdate { public struct WaitForLastPresentationAndUpdateTime { } }
    public struct Initialization { }
    public struct EarlyUpdate { public struct UpdatePreloading { } public struct UpdateInputManager { } }
    public struct FixedUpdate { public struct ScriptRunBehaviourFixedUpdate { } }
    public struct PreUpdate { public struct SendMouseEvents { } }
    public struct Update
    {
        public struct ScriptRunBehaviourUpdate { }
        public struct ScriptRunDelayedDynamicFrameRate { }
        public struct ScriptRunDelayedTasks { }
    }
    public struct PreLateUpdate { public struct ScriptRunBehaviourLateUpdate { } }
    public struct PostLateUpdate
    {
        public struct PlayerSendFrameComplete { }
        public struct ScriptRunDelayedDestroy { }
    }
}
