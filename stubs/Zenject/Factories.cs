// Part of the stand-in for Zenject: factory interfaces, the factories that BindIFactory binds, and PlaceholderFactory.
using System;

namespace Zenject
{
    public interface IFactory { }

    public interface IFactory<TValue> : IFactory
    {
        TValue Create();
    }

    public interface IFactory<TParam1, TValue> : IFactory
    {
        TValue Create(TParam1 param1);
    }

    public interface IFactory<TParam1, TParam2, TValue> : IFactory
    {
        TValue Create(TParam1 param1, TParam2 param2);
    }

    public interface IFactory<TParam1, TParam2, TParam3, TValue> : IFactory
    {
        TValue Create(TParam1 param1, TParam2 param2, TParam3 param3);
    }

    /// <summary>An argument given by the caller, matched to a parameter or member by its declared type.</summary>
    internal readonly struct TypeValuePair
    {
        public readonly Type Type;
        public readonly object Value;

        public TypeValuePair(Type type, object value)
        {
            Type = type;
            Value = value;
        }

        public static TypeValuePair Of<T>(T value) => new TypeValuePair(typeof(T), value);
    }

    /// <summary>What BindIFactory binds: each Create builds a new product through the container, with the parameters as arguments.</summary>
    internal abstract class ContainerFactory
    {
        internal DiContainer Container;
        internal Type Product;

        protected TValue Make<TValue>(params TypeValuePair[] args) => (TValue)Container.Instantiate(Product, args);

        internal static object For(Type factoryInterface, DiContainer container, Type product)
        {
            Type[] arguments = factoryInterface.GetGenericArguments();
            Type definition = arguments.Length switch
            {
                1 => typeof(ContainerFactory<>),
                2 => typeof(ContainerFactory<,>),
                3 => typeof(ContainerFactory<,,>),
                _ => typeof(ContainerFactory<,,,>),
            };
            var factory = (ContainerFactory)Activator.CreateInstance(definition.MakeGenericType(arguments));
            factory.Container = container;
            factory.Product = product;
            return factory;
        }
    }

    internal sealed class ContainerFactory<TValue> : ContainerFactory, IFactory<TValue>
    {
        public TValue Create() => Make<TValue>();
    }

    internal sealed class ContainerFactory<TParam1, TValue> : ContainerFactory, IFactory<TParam1, TValue>
    {
        public TValue Create(TParam1 param1) => Make<TValue>(TypeValuePair.Of(param1));
    }

    internal sealed class ContainerFactory<TParam1, TParam2, TValue> : ContainerFactory, IFactory<TParam1, TParam2, TValue>
    {
        public TValue Create(TParam1 param1, TParam2 param2) => Make<TValue>(TypeValuePair.Of(param1), TypeValuePair.Of(param2));
    }

    internal sealed class ContainerFactory<TParam1, TParam2, TParam3, TValue> : ContainerFactory, IFactory<TParam1, TParam2, TParam3, TValue>
    {
        public TValue Create(TParam1 param1, TParam2 param2, TParam3 param3) =>
            Make<TValue>(TypeValuePair.Of(param1), TypeValuePair.Of(param2), TypeValuePair.Of(param3));
    }

    /// <summary>A factory class to derive from: Create builds a new TValue through the container that injected it.</summary>
    public class PlaceholderFactory<TValue> : IFactory<TValue>
    {
        [Inject] DiContainer container;

        /// <summary>
        /// This stub's Create builds a new TValue through the container that injected the factory,
        /// whatever TValue is bound to; Zenject's PlaceholderFactory creates through the provider
        /// that BindFactory set up.
        /// </summary>
        public virtual TValue Create() => (TValue)container.Instantiate(typeof(TValue), new TypeValuePair[0]);
    }

    public class PlaceholderFactory<TParam1, TValue> : IFactory<TParam1, TValue>
    {
        [Inject] DiContainer container;

        public virtual TValue Create(TParam1 param1) => (TValue)container.Instantiate(typeof(TValue), new[] { TypeValuePair.Of(param1) });
    }
}
