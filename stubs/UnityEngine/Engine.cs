// The core of the Unity engine stand-in: object lifecycle, messages, destruction, instantiation and scenes' contents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> gameObjects = new();
        static readonly List<MonoBehaviour> behaviours = new();
        static readonly HashSet<Behaviour> awoken = new();
        static readonly HashSet<MonoBehaviour> started = new();
        static readonly List<(Object target, float time)> destroyQueue = new();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new();
        static List<Component> deferredAwake;

        internal static readonly CoroutineScheduler Coroutines = new();
        internal static bool BuildingAsset;
        internal static SceneData SceneForNewObjects => SceneState.Building ?? SceneState.Active;

        internal static void Reset()
        {
            DestroyAll();
            gameObjects.RemoveAll(go => !go.isAsset);
            behaviours.RemoveAll(b => !b || !b.gameObject.isAsset);
            awoken.Clear();
            started.Clear();
            destroyQueue.Clear();
            deferredAwake = null;
            Coroutines.Clear();
        }

        // Every object of the scenes and of those kept across loads: what the player destroys as it quits.
        internal static void DestroyAll()
        {
            foreach (GameObject go in gameObjects.Where(go => !go.isAsset && go.transform.parent == null).ToList()) DestroyNow(go);
        }

        internal static IEnumerable<GameObject> SceneObjects() => gameObjects.Where(go => !go.destroyed && !go.isAsset).ToList();

        internal static void Register(GameObject go) => gameObjects.Add(go);

        // Messages are found by name like Unity does, private ones and those of base classes included.
        internal static MethodInfo FindMessage(Type type, string name, int parameterCount = 0)
        {
            if (messages.TryGetValue((type, name, parameterCount), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            }
            return messages[(type, name, parameterCount)] = found;
        }

        internal static object Message(Object target, string name, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), name, args.Length);
            if (method == null) return null;
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour behaviour && behaviour)
                {
                    Coroutines.Start(behaviour, routine);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, target);
                return null;
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
            if (component.gameObject.isAsset) return;
            if (deferredAwake != null)
            {
                deferredAwake.Add(component);
                return;
            }
            Wake(component);
        }

        static void Wake(Component component)
        {
            if (!(component is Behaviour behaviour) || !component.gameObject.activeInHierarchy || awoken.Contains(behaviour)) return;
            awoken.Add(behaviour);
            Message(behaviour, "Awake");
            if (behaviour && behaviour.isActiveAndEnabled) Message(behaviour, "OnEnable");
        }

        // While a scene is built, its objects wake only once all of them exist, in their execution order.
        internal static void BuildScene(Action build)
        {
            List<Component> outer = deferredAwake;
            deferredAwake = new List<Component>();
            try
            {
                build();
            }
            finally
            {
                List<Component> pending = deferredAwake;
                deferredAwake = outer;
                foreach (Component component in pending.OrderBy(c => ExecutionOrder(c.GetType())).ToList())
                {
                    if (component) Wake(component);
                }
            }
        }

        static readonly Dictionary<Type, int> executionOrders = new();

        static int ExecutionOrder(Type type)
        {
            if (!executionOrders.TryGetValue(type, out int order)) executionOrders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return order;
        }

        // Start and the update messages go in execution order too, then in the order the components were created.
        static List<MonoBehaviour> InExecutionOrder() => behaviours.OrderBy(b => ExecutionOrder(b.GetType())).ToList();

        internal static void ActivationChanged(GameObject root, bool wasActive)
        {
            bool isActive = root.activeInHierarchy;
            if (wasActive == isActive || root.isAsset) return;
            foreach (Transform t in root.transform.SelfAndDescendants().ToList())
            {
                GameObject go = t.gameObject;
                foreach (Component component in go.components.ToList())
                {
                    if (!(component is Behaviour behaviour) || !behaviour) continue;
                    if (isActive)
                    {
                        if (!go.activeInHierarchy) continue;
                        if (deferredAwake != null) continue;
                        if (!awoken.Contains(behaviour)) Wake(behaviour);
                        else if (behaviour.enabled) Message(behaviour, "OnEnable");
                    }
                    else if (awoken.Contains(behaviour) && ActiveBelow(go, root))
                    {
                        if (behaviour.enabled) Message(behaviour, "OnDisable");
                        if (behaviour is MonoBehaviour mono) Coroutines.StopAll(mono);
                    }
                }
            }
        }

        static bool ActiveBelow(GameObject go, GameObject root)
        {
            for (Transform t = go.transform; t != root.transform; t = t.parent)
            {
                if (!t.gameObject.activeSelf) return false;
            }
            return true;
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!behaviour.gameObject.activeInHierarchy || behaviour.gameObject.isAsset) return;
            if (!awoken.Contains(behaviour))
            {
                if (behaviour.enabled && deferredAwake == null) Wake(behaviour);
                return;
            }
            Message(behaviour, behaviour.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = (target as GameObject) ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            foreach (Transform t in go.transform.SelfAndDescendants()) t.gameObject.sceneData = SceneState.DontDestroyOnLoad;
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target) destroyQueue.Add((target, Time.time + delay));
        }

        internal static void ProcessDestroyQueue()
        {
            List<(Object target, float time)> due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach ((Object target, float _) in due) DestroyNow(target);
        }

        internal static void DestroyNow(Object target) => DestroyNow(target, true);

        // Unity disables a destroyed hierarchy whole, the parent first, before it destroys any of it.
        static void DestroyNow(Object target, bool disable)
        {
            if (!target) return;
            switch (target)
            {
                case GameObject go:
                    foreach (Transform t in go.transform.SelfAndDescendants())
                    {
                        t.gameObject.destroying = true;
                        foreach (Component c in t.gameObject.components) c.destroying = true;
                    }
                    if (disable)
                    {
                        foreach (Behaviour behaviour in go.transform.SelfAndDescendants().SelectMany(t => t.gameObject.components.OfType<Behaviour>()).ToList())
                        {
                            if (behaviour.gameObject.activeInHierarchy && behaviour.enabled && awoken.Contains(behaviour)) Message(behaviour, "OnDisable");
                        }
                    }
                    foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject, false);
                    foreach (Component component in go.components.ToList()) DestroyComponent(component, false);
                    go.transform.parent?.children.Remove(go.transform);
                    go.destroyed = true;
                    gameObjects.Remove(go);
                    break;
                // Destroying a Transform destroys its whole game object in this stub, unlike
                // Unity, which refuses to destroy a Transform and logs an error.
                case Transform transform:
                    DestroyNow(transform.gameObject);
                    break;
                case Component component:
                    DestroyComponent(component, component.gameObject.activeInHierarchy);
                    break;
                default:
                    Message(target, "OnDisable");
                    Message(target, "OnDestroy");
                    target.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component component, bool active)
        {
            if (!component) return;
            component.destroying = true;
            if (component is Behaviour behaviour && awoken.Contains(behaviour))
            {
                if (active && behaviour.enabled) Message(behaviour, "OnDisable");
                Message(behaviour, "OnDestroy");
                awoken.Remove(behaviour);
            }
            if (component is MonoBehaviour mono)
            {
                Coroutines.StopAll(mono);
                behaviours.Remove(mono);
                started.Remove(mono);
            }
            if (!(component is Transform)) component.gameObject.components.Remove(component);
            component.destroyed = true;
        }

        internal static void RunStartAndUpdate()
        {
            foreach (MonoBehaviour behaviour in InExecutionOrder())
            {
                if (!behaviour || !behaviour.isActiveAndEnabled || !awoken.Contains(behaviour) || started.Contains(behaviour)) continue;
                started.Add(behaviour);
                Message(behaviour, "Start");
            }
            ForEachActive("Update");
        }

        internal static void ForEachActive(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in InExecutionOrder())
            {
                if (behaviour && behaviour.isActiveAndEnabled && started.Contains(behaviour)) Message(behaviour, message, args);
            }
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToList())
            {
                if (behaviour && behaviour.isActiveAndEnabled) Message(behaviour, message, args);
            }
        }

        internal static void UnloadSceneObjects(SceneData scene)
        {
            foreach (GameObject go in gameObjects.Where(go => go.sceneData == scene && go.transform.parent == null).ToList()) DestroyNow(go);
        }

        // Unity copies what it serializes: the clone's references into the original's hierarchy point into the clone.
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is ScriptableObject asset)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                FieldSerializer.CopySerializedFields(asset, copy, new Dictionary<Object, Object>());
                copy.name = asset.name + "(Clone)";
                Message(copy, "Awake");
                Message(copy, "OnEnable");
                return copy;
            }
            if (original is Material material) return new Material(material) { name = material.name + "(Clone)" };
            GameObject source = (original as GameObject) ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            List<Component> outer = deferredAwake;
            deferredAwake = new List<Component>();
            GameObject clone;
            bool wasBuildingAsset = BuildingAsset;
            BuildingAsset = false;
            try
            {
                clone = CloneHierarchy(source, parent, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                {
                    FieldSerializer.CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                BuildingAsset = wasBuildingAsset;
                List<Component> pending = deferredAwake;
                deferredAwake = outer;
                if (outer != null) outer.AddRange(pending);
                else foreach (Component component in pending) if (component) Wake(component);
            }
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sourceRect && clone.transform is RectTransform cloneRect)
            {
                cloneRect.anchorMin = sourceRect.anchorMin;
                cloneRect.anchorMax = sourceRect.anchorMax;
                cloneRect.anchoredPosition = sourceRect.anchoredPosition;
                cloneRect.sizeDelta = sourceRect.sizeDelta;
                cloneRect.pivot = sourceRect.pivot;
            }
            if (parent != null) clone.transform.SetParent(parent, false);
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                FieldSerializer.FillDefaults(copy);
                copy.Attach(clone);
                if (component is Behaviour behaviour) ((Behaviour)copy).enabled = behaviour.enabled;
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children) CloneHierarchy(child.gameObject, clone.transform, map);
            foreach (Component copy in clone.components.Where(c => !(c is Transform))) ComponentAdded(copy);
            return clone;
        }
    }
}
