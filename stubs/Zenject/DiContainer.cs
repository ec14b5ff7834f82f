// Part of the stand-in for Zenject: the container (bindings, resolution through parent containers, injection, instantiation).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Zenject
{
    public interface IInstantiator
    {
        T Instantiate<T>();
        T Instantiate<T>(IEnumerable<object> extraArgs);
        object Instantiate(Type concreteType);
        object Instantiate(Type concreteType, IEnumerable<object> extraArgs);
        T InstantiateComponent<T>(GameObject gameObject) where T : Component;
        GameObject InstantiatePrefab(UnityEngine.Object prefab);
        GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parentTransform);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab);
        T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parentTransform);
        GameObject InstantiatePrefabResource(string resourcePath);
        GameObject InstantiatePrefabResource(string resourcePath, Transform parentTransform);
    }

    public class DiContainer : IInstantiator
    {
        // The types being built right now, innermost last: error messages show this object graph.
        [ThreadStatic] static List<Type> building;

        readonly List<DiContainer> parents;
        readonly List<Binding> bindings = new List<Binding>();
        readonly Dictionary<Type, List<Binding>> byContract = new Dictionary<Type, List<Binding>>();
        readonly List<object> injectQueue = new List<object>();
        readonly ConditionalWeakTable<object, object> injected = new ConditionalWeakTable<object, object>(); // by reference, not kept alive
        internal readonly Dictionary<Type, object> Singletons = new Dictionary<Type, object>();
        bool rootsResolved;

        public DiContainer() : this(Enumerable.Empty<DiContainer>()) { }

        public DiContainer(DiContainer parentContainer) : this(new[] { parentContainer }) { }

        public DiContainer(IEnumerable<DiContainer> parentContainers)
        {
            parents = (parentContainers ?? Enumerable.Empty<DiContainer>()).Where(p => p != null).Distinct().ToList();
            foreach (Binding binding in parents.SelectMany(p => p.bindings).Where(b => b.CopyIntoSubContainers).ToList())
            {
                Add(binding.CopyInto(this));
            }
        }

        public IEnumerable<DiContainer> ParentContainers => parents;

        public DiContainer CreateSubContainer() => new DiContainer(this);

        // ---- Binding ----

        public ConcreteBinder<TContract> Bind<TContract>() => NewBinding<TContract>(typeof(TContract), typeof(TContract));

        public ConcreteBinder<object> Bind(params Type[] contractTypes) => NewBinding<object>(contractTypes[0], contractTypes);

        public ConcreteBinder<T> BindInterfacesTo<T>() => NewBinding<T>(typeof(T), typeof(T).GetInterfaces());

        public ConcreteBinder<T> BindInterfacesAndSelfTo<T>() =>
            NewBinding<T>(typeof(T), new[] { typeof(T) }.Concat(typeof(T).GetInterfaces()).ToArray());

        public ConcreteBinder<TContract> BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);

        public ConcreteBinder<IFactory<TValue>> BindIFactory<TValue>() => BindFactory<IFactory<TValue>>();

        public ConcreteBinder<IFactory<TParam1, TValue>> BindIFactory<TParam1, TValue>() => BindFactory<IFactory<TParam1, TValue>>();

        public ConcreteBinder<IFactory<TParam1, TParam2, TValue>> BindIFactory<TParam1, TParam2, TValue>() =>
            BindFactory<IFactory<TParam1, TParam2, TValue>>();

        ConcreteBinder<TFactory> BindFactory<TFactory>()
        {
            ConcreteBinder<TFactory> binder = Bind<TFactory>();
            binder.Binding.FactoryInterface = typeof(TFactory);
            binder.Binding.Concrete = typeof(TFactory).GetGenericArguments().Last();
            binder.Binding.Scope = Scope.Cached;
            return binder;
        }

        ConcreteBinder<T> NewBinding<T>(Type concrete, params Type[] contracts)
        {
            var binding = new Binding { Owner = this, Contracts = contracts, Concrete = concrete };
            Add(binding);
            return new ConcreteBinder<T>(binding);
        }

        void Add(Binding binding)
        {
            bindings.Add(binding);
            foreach (Type contract in binding.Contracts)
            {
                if (!byContract.TryGetValue(contract, out List<Binding> list)) byContract[contract] = list = new List<Binding>();
                list.Add(binding);
            }
        }

        public bool Unbind<TContract>() => byContract.Remove(typeof(TContract));

        public bool HasBinding<TContract>() => HasBinding(typeof(TContract));

        public bool HasBinding(Type contractType) => HasBinding(new InjectContext(this, contractType));

        public bool HasBinding(InjectContext context) => IsSelf(context.MemberType) || FindClosest(context) != null;

        // ---- Resolution ----

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));

        public object Resolve(Type contractType) => Resolve(new InjectContext(this, contractType));

        public TContract ResolveId<TContract>(object identifier) => (TContract)Resolve(new InjectContext(this, typeof(TContract), identifier));

        public TContract TryResolve<TContract>() where TContract : class =>
            (TContract)Resolve(new InjectContext(this, typeof(TContract), null, true));

        public List<TContract> ResolveAll<TContract>() =>
            ResolveAll(new InjectContext(this, typeof(TContract)), false).Cast<TContract>().ToList();

        public object Resolve(InjectContext context)
        {
            if (TryResolve(context, out object value)) return value;
            if (context.Optional) return null;
            throw Missing(context);
        }

        // The value for one contract: the closest container with a matching binding wins; then LazyInject, then collections.
        internal bool TryResolve(InjectContext context, out object value)
        {
            Type type = context.MemberType;
            List<Binding> matches = FindClosest(context);
            if (matches != null)
            {
                value = Choose(matches, context).GetInstance(context);
                return true;
            }
            if (IsSelf(type))
            {
                value = this;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(LazyInject<>))
            {
                value = Activator.CreateInstance(type, this, context.For(type.GetGenericArguments()[0]));
                return true;
            }
            Type element = CollectionElement(type);
            if (element != null)
            {
                IList all = ResolveAll(context.For(element), false);
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, all.Count);
                    all.CopyTo(array, 0);
                    value = array;
                }
                else value = all;
                return true;
            }
            value = null;
            return false;
        }

        static bool IsSelf(Type type) => type == typeof(DiContainer) || type == typeof(IInstantiator);

        static Type CollectionElement(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (!type.IsGenericType) return null;
            Type definition = type.GetGenericTypeDefinition();
            bool isList = definition == typeof(List<>) || definition == typeof(IEnumerable<>) || definition == typeof(IList<>)
                || definition == typeof(ICollection<>) || definition == typeof(IReadOnlyList<>) || definition == typeof(IReadOnlyCollection<>);
            return isList ? type.GetGenericArguments()[0] : null;
        }

        // Every value bound to the context's contract here (and, unless local only, in all ancestors), as a List<T>.
        internal IList ResolveAll(InjectContext context, bool localOnly)
        {
            var values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(context.MemberType));
            foreach (DiContainer container in localOnly ? new[] { this } : SelfAndAncestors())
            {
                foreach (Binding binding in container.LocalMatches(context)) values.Add(binding.GetInstance(context));
            }
            return values;
        }

        internal List<T> ResolveLocal<T>(Type into) =>
            ResolveAll(new InjectContext(this, typeof(T)) { ObjectType = into }, true).Cast<object>().Distinct(ReferenceEqualityComparer.Instance).Cast<T>().ToList();

        List<Binding> LocalMatches(InjectContext context) =>
            byContract.TryGetValue(context.MemberType, out List<Binding> list) ? list.Where(b => b.Matches(context)).ToList() : new List<Binding>();

        List<Binding> FindClosest(InjectContext context)
        {
            var seen = new HashSet<DiContainer> { this };
            for (List<DiContainer> level = new List<DiContainer> { this }; level.Count > 0; level = level.SelectMany(c => c.parents).Where(seen.Add).ToList())
            {
                List<Binding> matches = level.SelectMany(c => c.LocalMatches(context)).ToList();
                if (matches.Count > 0) return matches;
            }
            return null;
        }

        /// <summary>The root objects of the context that owns this container: its scene's, or the project context's object.</summary>
        internal IEnumerable<GameObject> ContextRoots()
        {
            if (!ProjectContext.HasInstance) return Enumerable.Empty<GameObject>();
            if (ProjectContext.Instance.Container == this) return new[] { ProjectContext.Instance.gameObject };
            SceneContext context = ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().SceneContexts.FirstOrDefault(c => c.Container == this);
            return context != null ? context.gameObject.scene.GetRootGameObjects() : Enumerable.Empty<GameObject>();
        }

        IEnumerable<DiContainer> SelfAndAncestors()
        {
            var seen = new HashSet<DiContainer> { this };
            for (List<DiContainer> level = new List<DiContainer> { this }; level.Count > 0; level = level.SelectMany(c => c.parents).Where(seen.Add).ToList())
            {
                foreach (DiContainer container in level) yield return container;
            }
        }

        // A conditional binding (WhenInjectedInto) beats a general one; AsSingle bindings of one concrete type are one value.
        static Binding Choose(List<Binding> matches, InjectContext context)
        {
            if (matches.Count > 1 && matches.Any(b => b.Condition != null)) matches = matches.Where(b => b.Condition != null).ToList();
            Binding first = matches[0];
            if (matches.Count > 1 && matches.Any(b => !(b.IsNewSingleton && first.IsNewSingleton && b.Concrete == first.Concrete && b.Owner == first.Owner)))
            {
                throw new ZenjectException($"Found {matches.Count} bindings for '{PrettyName(context.MemberType)}'{Into(context)} where one was expected." + ObjectGraph());
            }
            return first;
        }

        ZenjectException Missing(InjectContext context) =>
            new ZenjectException($"Unable to resolve '{PrettyName(context.MemberType)}'" + (context.Identifier == null ? "" : $" with ID '{context.Identifier}'")
                + Into(context) + ". Bind it in an installer, or mark it optional." + ObjectGraph());

        static string Into(InjectContext context) =>
            context.ObjectType == null ? "" : $" while building object with type '{PrettyName(context.ObjectType)}'"
                + (context.MemberName == null ? "" : $" (member '{context.MemberName}')");

        internal static string ObjectGraph() =>
            building == null || building.Count == 0 ? "" : "\nObject graph:\n" + string.Join("\n", building.AsEnumerable().Reverse().Select(PrettyName));

        internal static string PrettyName(Type type)
        {
            if (type == null) return "null";
            if (!type.IsGenericType) return type.Name;
            return type.Name.Substring(0, type.Name.IndexOf('`')) + "<" + string.Join(", ", type.GetGenericArguments().Select(PrettyName)) + ">";
        }

        // ---- Injection ----

        public void Inject(object injectable) => Inject(injectable, Enumerable.Empty<object>());

        public void Inject(object injectable, IEnumerable<object> extraArgs)
        {
            injected.AddOrUpdate(injectable, null);
            InjectMembers(injectable, Pairs(extraArgs));
        }

        /// <summary>Injects the object when the container resolves its roots (at once if it already has).</summary>
        public void QueueForInject(object instance)
        {
            if (!IsInjectable(instance) || injected.TryGetValue(instance, out _) || injectQueue.Any(o => ReferenceEquals(o, instance))) return;
            if (rootsResolved) InjectOnce(instance);
            else injectQueue.Add(instance);
        }

        internal void InjectOnce(object instance)
        {
            if (!IsInjectable(instance) || !injected.TryAdd(instance, null)) return;
            injectQueue.RemoveAll(o => ReferenceEquals(o, instance));
            InjectMembers(instance, new List<TypeValuePair>());
        }

        static bool IsInjectable(object instance) =>
            instance != null && !(instance is string) && !(instance is Type) && !(instance is Delegate) && !instance.GetType().IsValueType;

        /// <summary>Injects the queued objects and creates the NonLazy bindings: the end of a context's install.</summary>
        public void ResolveRoots()
        {
            FlushInjectQueue();
            foreach (Binding binding in bindings.Where(b => b.NonLazy).ToList())
            {
                binding.GetInstance(new InjectContext(this, binding.Contracts.FirstOrDefault() ?? binding.Concrete));
            }
            FlushInjectQueue();
            rootsResolved = true;
        }

        void FlushInjectQueue()
        {
            while (injectQueue.Count > 0)
            {
                object instance = injectQueue[0];
                injectQueue.RemoveAt(0);
                if (injected.TryAdd(instance, null)) InjectMembers(instance, new List<TypeValuePair>());
            }
        }

        void InjectMembers(object instance, List<TypeValuePair> args)
        {
            Type type = instance.GetType();
            InjectInfo info = InjectInfo.Of(type);
            if (info.Members.Count == 0 && info.Methods.Count == 0) return;
            Building(type, () =>
            {
                foreach (Injectable member in info.Members)
                {
                    if (TryGetValue(member, type, instance, args, out object value)) member.Set(instance, value);
                }
                foreach ((MethodInfo method, Injectable[] parameters) in info.Methods)
                {
                    Invoke(() => method.Invoke(instance, parameters.Select(p => ValueFor(p, type, instance, args)).ToArray()));
                }
            });
        }

        object ValueFor(Injectable injectable, Type objectType, object instance, List<TypeValuePair> args)
        {
            if (TryGetValue(injectable, objectType, instance, args, out object value)) return value;
            if (injectable.HasDefault) return injectable.Default;
            return injectable.Type.IsValueType ? Activator.CreateInstance(injectable.Type) : null;
        }

        // An extra argument of a matching type first, then the container; false when optional and unbound.
        bool TryGetValue(Injectable injectable, Type objectType, object instance, List<TypeValuePair> args, out object value)
        {
            int index = args.FindIndex(a => injectable.Type.IsAssignableFrom(a.Type));
            if (index >= 0)
            {
                value = args[index].Value;
                args.RemoveAt(index);
                return true;
            }
            var context = new InjectContext(this, injectable.Type, injectable.Id, injectable.Optional)
            {
                MemberName = injectable.Name,
                ObjectType = objectType,
                ObjectInstance = instance,
            };
            if (TryResolve(context, out value)) return true;
            if (injectable.Optional || injectable.HasDefault) return false;
            throw Missing(context);
        }

        static List<TypeValuePair> Pairs(IEnumerable<object> args) =>
            (args ?? Enumerable.Empty<object>()).Select(a => new TypeValuePair(a?.GetType() ?? typeof(object), a)).ToList();

        static T Building<T>(Type type, Func<T> build)
        {
            building ??= new List<Type>();
            building.Add(type);
            try { return build(); }
            finally { building.RemoveAt(building.Count - 1); }
        }

        static void Building(Type type, Action build) => Building<object>(type, () => { build(); return null; });

        static object Invoke(Func<object> call)
        {
            try { return call(); }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // ---- Instantiation ----

        public T Instantiate<T>() => (T)Instantiate(typeof(T));

        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);

        public object Instantiate(Type concreteType) => Instantiate(concreteType, Enumerable.Empty<object>());

        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs) => Instantiate(concreteType, Pairs(extraArgs).ToArray());

        // Constructs (a component gets a new GameObject, a ScriptableObject CreateInstance), reports it, then injects its members.
        internal object Instantiate(Type type, TypeValuePair[] extraArgs, Action<object> constructed = null)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new ZenjectException($"Cannot instantiate '{PrettyName(type)}': it is abstract. Bind it with To<>() or FromInstance()." + ObjectGraph());
            }
            var args = extraArgs.ToList();
            object instance = Building(type, () =>
            {
                // A component type gets a new inactive GameObject named after the type, is added
                // to it, injected, and then activated; Zenject's DiContainer rejects component
                // types here and points to InstantiateComponent or the prefab methods instead.
                if (typeof(Component).IsAssignableFrom(type))
                {
                    var gameObject = new GameObject(type.Name);
                    gameObject.SetActive(false);
                    Component component = gameObject.AddComponent(type);
                    constructed?.Invoke(component);
                    InjectMembers(component, args);
                    gameObject.SetActive(true);
                    return component;
                }
                object created;
                if (typeof(ScriptableObject).IsAssignableFrom(type)) created = ScriptableObject.CreateInstance(type);
                else
                {
                    InjectInfo info = InjectInfo.Of(type);
                    created = info.Constructor == null
                        ? Activator.CreateInstance(type)
                        : Invoke(() => info.Constructor.Invoke(info.Parameters.Select(p => ValueFor(p, type, null, args)).ToArray()));
                }
                constructed?.Invoke(created);
                InjectMembers(created, args);
                return created;
            });
            injected.AddOrUpdate(instance, null);
            return instance;
        }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component
        {
            T component = gameObject.AddComponent<T>();
            Inject(component);
            return component;
        }

        public GameObject InstantiatePrefab(UnityEngine.Object prefab) => InstantiatePrefab(prefab, null);

        /// <summary>Clones the prefab inactive, injects every MonoBehaviour in the clone, then activates it (so Awake sees injected fields).</summary>
        public GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parentTransform)
        {
            GameObject source = prefab is Component component ? component.gameObject : prefab as GameObject;
            if (source == null) throw new ZenjectException("InstantiatePrefab was given no prefab (null or not a GameObject/Component).");
            bool wasActive = source.activeSelf;
            GameObject clone;
            source.SetActive(false);
            try { clone = UnityEngine.Object.Instantiate(source, parentTransform); }
            finally { source.SetActive(wasActive); }
            foreach (MonoBehaviour behaviour in clone.GetComponentsInChildren<MonoBehaviour>(true)) Inject(behaviour);
            clone.SetActive(wasActive);
            return clone;
        }

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab) => InstantiatePrefabForComponent<T>(prefab, null);

        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab, Transform parentTransform)
        {
            GameObject clone = InstantiatePrefab(prefab, parentTransform);
            T found = clone.GetComponentsInChildren<T>(true).FirstOrDefault();
            if (found == null) throw new ZenjectException($"The prefab '{prefab.name}' has no component '{PrettyName(typeof(T))}'.");
            return found;
        }

        public GameObject InstantiatePrefabResource(string resourcePath) => InstantiatePrefabResource(resourcePath, null);

        public GameObject InstantiatePrefabResource(string resourcePath, Transform parentTransform)
        {
            var prefab = Resources.Load<GameObject>(resourcePath);
            if (prefab == null) throw new ZenjectException($"Could not find a prefab at resource path '{resourcePath}'.");
            return InstantiatePrefab(prefab, parentTransform);
        }
    }
}
