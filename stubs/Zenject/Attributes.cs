// Part of the stand-in for Zenject: the injection attributes, the exception and the context of one injection.
using System;

namespace Zenject
{
    /// <summary>Marks a constructor, field, property, method or parameter for injection.</summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    /// <summary>Same as [Inject(Optional = true)]: left as it is (a field) or default (a parameter) when nothing is bound.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute() => Optional = true;
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
        public ZenjectException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>What is being injected, into what, by which container.</summary>
    public class InjectContext
    {
        public InjectContext() { }

        public InjectContext(DiContainer container, Type memberType, object identifier = null, bool optional = false)
        {
            Container = container;
            MemberType = memberType;
            Identifier = identifier;
            Optional = optional;
        }

        public DiContainer Container { get; set; }
        public Type MemberType { get; set; }
        public string MemberName { get; set; }
        public object Identifier { get; set; }
        public bool Optional { get; set; }
        /// <summary>The type of the object that receives the value (null for a direct Resolve).</summary>
        public Type ObjectType { get; set; }
        public object ObjectInstance { get; set; }

        internal InjectContext For(Type memberType) => new InjectContext(Container, memberType, Identifier, Optional)
        {
            MemberName = MemberName,
            ObjectType = ObjectType,
            ObjectInstance = ObjectInstance,
        };
    }

    /// <summary>Resolves its value on first use of Value: breaks construction cycles.</summary>
    public class LazyInject<T>
    {
        readonly DiContainer container;
        readonly InjectContext context;
        bool resolved;
        T value;

        public LazyInject(DiContainer container, InjectContext context)
        {
            this.container = container;
            this.context = context;
        }

        public T Value
        {
            get
            {
                if (!resolved)
                {
                    value = (T)container.Resolve(context);
                    resolved = true;
                }
                return value;
            }
        }
    }
}
