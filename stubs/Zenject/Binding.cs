// Part of the stand-in for Zenject: one binding (contracts -> how to get the value) and the fluent binder over it.
using System;
using System.Linq;

namespace Zenject
{
    internal enum Scope { Transient, Cached, Single }

    internal sealed class Binding
    {
        internal DiContainer Owner;
        internal Type[] Contracts;
        internal Type Concrete;
        internal bool HasInstance;
        internal object Instance;
        internal Func<InjectContext, object> Method;
        internal Type FactoryInterface; // BindIFactory: the value is a factory whose products are Concrete
        internal Scope Scope;
        internal TypeValuePair[] Arguments = new TypeValuePair[0];
        internal object Id;
        internal Func<InjectContext, bool> Condition;
        internal bool NonLazy;
        internal bool CopyIntoSubContainers;

        bool hasCached;
        object cached;
        bool constructing;

        internal bool Matches(InjectContext context) => Equals(Id, context.Identifier) && (Condition == null || Condition(context));

        internal bool IsNewSingleton => Scope == Scope.Single && !HasInstance && Method == null && FactoryInterface == null;

        internal Binding CopyInto(DiContainer owner)
        {
            var copy = (Binding)MemberwiseClone();
            copy.Owner = owner;
            copy.hasCached = false;
            copy.cached = null;
            copy.constructing = false;
            return copy;
        }

        internal object GetInstance(InjectContext context)
        {
            if (HasInstance)
            {
                Owner.InjectOnce(Instance);
                return Instance;
            }
            if (Scope != Scope.Transient && hasCached) return cached;
            if (IsNewSingleton && Owner.Singletons.TryGetValue(Concrete, out object single)) return Remember(single);

            if (FactoryInterface != null) return Remember(ContainerFactory.For(FactoryInterface, Owner, Concrete));
            if (Method != null) return Remember(Method(context));

            if (constructing)
            {
                throw new ZenjectException($"Circular dependency: '{DiContainer.PrettyName(Concrete)}' is needed to construct itself. "
                    + "Use field, method or LazyInject injection on one side of the cycle." + DiContainer.ObjectGraph());
            }
            constructing = true;
            try
            {
                return Owner.Instantiate(Concrete, Arguments, constructed =>
                {
                    constructing = false;
                    Remember(constructed);
                });
            }
            finally
            {
                constructing = false;
            }
        }

        // Keeps the value for the binding's scope; a singleton is also shared by every AsSingle binding of its concrete type.
        object Remember(object value)
        {
            if (Scope == Scope.Transient) return value;
            hasCached = true;
            cached = value;
            if (IsNewSingleton) Owner.Singletons[Concrete] = value;
            return value;
        }
    }

    /// <summary>The fluent binding API: To, From*, As*, WithArguments, When*, NonLazy, CopyIntoAllSubContainers.</summary>
    public class ConcreteBinder<TContract>
    {
        internal readonly Binding Binding;

        internal ConcreteBinder(Binding binding) => Binding = binding;

        /// <summary>The concrete type to create (for BindIFactory: the type the factory creates).</summary>
        public ConcreteBinder<TContract> To<TConcrete>() => To(typeof(TConcrete));

        public ConcreteBinder<TContract> To(Type concreteType)
        {
            foreach (Type contract in Binding.FactoryInterface == null ? Binding.Contracts : new[] { Binding.FactoryInterface.GetGenericArguments().Last() })
            {
                if (!contract.IsAssignableFrom(concreteType))
                {
                    throw new ZenjectException($"Invalid binding: '{DiContainer.PrettyName(concreteType)}' is not a '{DiContainer.PrettyName(contract)}'");
                }
            }
            Binding.Concrete = concreteType;
            return this;
        }

        public ConcreteBinder<TContract> ToSelf() => this;

        public ConcreteBinder<TContract> FromNew() => this;

        public ConcreteBinder<TContract> FromInstance(object instance)
        {
            foreach (Type contract in Binding.Contracts)
            {
                if (instance != null && !contract.IsInstanceOfType(instance))
                {
                    throw new ZenjectException($"Invalid binding: the instance of '{DiContainer.PrettyName(instance.GetType())}' is not a '{DiContainer.PrettyName(contract)}'");
                }
            }
            Binding.HasInstance = true;
            Binding.Instance = instance;
            Binding.Owner.QueueForInject(instance);
            return this;
        }

        public ConcreteBinder<TContract> FromMethod(Func<InjectContext, TContract> method)
        {
            Binding.Method = context => method(context);
            return this;
        }

        /// <summary>The first component of the concrete type under the roots of the container's context (its scene, or the project context).</summary>
        public ConcreteBinder<TContract> FromComponentInHierarchy(bool includeInactive = true)
        {
            Binding.Method = context => Binding.Owner.ContextRoots()
                .SelectMany(root => root.GetComponentsInChildren<UnityEngine.Component>(includeInactive))
                .FirstOrDefault(component => Binding.Concrete.IsInstanceOfType(component))
                ?? throw new ZenjectException($"Found no '{DiContainer.PrettyName(Binding.Concrete)}' in the hierarchy of the context.");
            return this;
        }

        public ConcreteBinder<TContract> AsSingle() => As(Scope.Single);

        public ConcreteBinder<TContract> AsCached() => As(Scope.Cached);

        public ConcreteBinder<TContract> AsTransient() => As(Scope.Transient);

        ConcreteBinder<TContract> As(Scope scope)
        {
            Binding.Scope = scope;
            return this;
        }

        /// <summary>
        /// Only one to three typed arguments can be given here. Zenject's binder also takes any
        /// number of them, through WithArguments(params object[]).
        /// </summary>
        public ConcreteBinder<TContract> WithArguments<TArg1>(TArg1 arg1) => WithArguments(TypeValuePair.Of(arg1));

        public ConcreteBinder<TContract> WithArguments<TArg1, TArg2>(TArg1 arg1, TArg2 arg2) =>
            WithArguments(TypeValuePair.Of(arg1), TypeValuePair.Of(arg2));

        public ConcreteBinder<TContract> WithArguments<TArg1, TArg2, TArg3>(TArg1 arg1, TArg2 arg2, TArg3 arg3) =>
            WithArguments(TypeValuePair.Of(arg1), TypeValuePair.Of(arg2), TypeValuePair.Of(arg3));

        ConcreteBinder<TContract> WithArguments(params TypeValuePair[] arguments)
        {
            Binding.Arguments = arguments;
            return this;
        }

        public ConcreteBinder<TContract> WithId(object id)
        {
            Binding.Id = id;
            return this;
        }

        /// <summary>Only injected into objects of type T or derived from it.</summary>
        public ConcreteBinder<TContract> WhenInjectedInto<T>() => WhenInjectedInto(typeof(T));

        public ConcreteBinder<TContract> WhenInjectedInto(params Type[] targets)
        {
            Binding.Condition = context => context.ObjectType != null && targets.Any(t => t.IsAssignableFrom(context.ObjectType));
            return this;
        }

        /// <summary>Created when the container resolves its roots, even if nothing asks for it.</summary>
        public ConcreteBinder<TContract> NonLazy()
        {
            Binding.NonLazy = true;
            return this;
        }

        public ConcreteBinder<TContract> Lazy()
        {
            Binding.NonLazy = false;
            return this;
        }

        /// <summary>Every container created later with this one as an ancestor gets its own copy of the binding.</summary>
        public ConcreteBinder<TContract> CopyIntoAllSubContainers()
        {
            Binding.CopyIntoSubContainers = true;
            return this;
        }
    }
}
