// Part of the stand-in for Zenject: what a type asks to be injected ([Inject] constructor, fields, properties, methods), read once by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zenject
{
    /// <summary>One value to inject: a constructor or method parameter, a field or a property.</summary>
    internal sealed class Injectable
    {
        /// <summary>
        /// Type and Name are always filled; for constructor and method parameters Set stays null,
        /// since those values are passed as arguments rather than written into an object.
        /// </summary>
        public Type Type;
        public string Name;
        public object Id;
        public bool Optional;
        /// <summary>
        /// Only parameters fill HasDefault and Default; for fields and properties HasDefault stays
        /// false.
        /// </summary>
        public bool HasDefault;
        public object Default;
        public Action<object, object> Set;

        /// <summary>
        /// Id and Optional come from an [Inject] on the parameter itself; with no attribute Id is
        /// null and Optional false, so only a default value can stand in when nothing is bound.
        /// </summary>
        public static Injectable Of(ParameterInfo parameter)
        {
            var attribute = parameter.GetCustomAttribute<InjectAttribute>();
            return new Injectable
            {
                Type = parameter.ParameterType,
                Name = parameter.Name,
                Id = attribute?.Id,
                Optional = attribute?.Optional ?? false,
                HasDefault = parameter.HasDefaultValue,
                Default = parameter.HasDefaultValue ? parameter.DefaultValue : null,
            };
        }
    }

    internal sealed class InjectInfo
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Shared by every caller and guarded by the lock in Of, so each type is read by reflection
        /// once.
        /// </summary>
        static readonly Dictionary<Type, InjectInfo> cache = new Dictionary<Type, InjectInfo>();

        public ConstructorInfo Constructor;
        public Injectable[] Parameters = new Injectable[0];
        public readonly List<Injectable> Members = new List<Injectable>();
        public readonly List<(MethodInfo, Injectable[])> Methods = new List<(MethodInfo, Injectable[])>();

        /// <summary>
        /// The lock also covers Read, so two threads cannot read the same type at once; if Read
        /// throws, nothing is cached and the next call throws again.
        /// </summary>
        public static InjectInfo Of(Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type, out InjectInfo info)) cache[type] = info = Read(type);
                return info;
            }
        }

        // The constructor: the one marked [Inject], else the only public one, else the one with the most parameters.
        static ConstructorInfo ChooseConstructor(Type type)
        {
            // Non-public constructors are included so that the last step can fall back on them
            // when no public one exists.
            ConstructorInfo[] all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo marked = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)));
            if (marked != null) return marked;
            ConstructorInfo[] publics = all.Where(c => c.IsPublic).ToArray();
            if (publics.Length == 1) return publics[0];
            // OrderByDescending keeps reflection order among ties; for public constructors taking
            // 1 and 3 parameters, the 3-parameter one wins. With no constructors at all, as for an
            // interface, this gives null.
            return (publics.Length > 0 ? publics : all).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
        }

        static InjectInfo Read(Type type)
        {
            var info = new InjectInfo { Constructor = ChooseConstructor(type) };
            // Without a constructor, Parameters stays the empty array.
            if (info.Constructor != null) info.Parameters = info.Constructor.GetParameters().Select(Injectable.Of).ToArray();

            // Base classes first, private members included.
            var chain = new List<Type>();
            // Inserting at the front turns C : B : A into [A, B, C]; object is left out, and
            // DeclaredOnly below keeps an inherited member from being listed twice.
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    var attribute = field.GetCustomAttribute<InjectAttribute>();
                    if (attribute != null) info.Members.Add(Member(field.FieldType, field.Name, attribute, field.SetValue));
                }
                foreach (PropertyInfo property in t.GetProperties(Declared))
                {
                    var attribute = property.GetCustomAttribute<InjectAttribute>();
                    if (attribute == null) continue;
                    // A property with no setter is written through its backing field named
                    // <Name>k__BackingField; if that field is missing, reading the type throws.
                    Action<object, object> set = property.CanWrite
                        ? property.SetValue
                        : t.GetField($"<{property.Name}>k__BackingField", Declared) is FieldInfo backing
                            ? backing.SetValue
                            : throw new ZenjectException($"[Inject] property '{t.Name}.{property.Name}' has no setter.");
                    info.Members.Add(Member(property.PropertyType, property.Name, attribute, set));
                }
                foreach (MethodInfo method in t.GetMethods(Declared).Where(m => m.IsDefined(typeof(InjectAttribute))))
                {
                    // Methods are listed base class first, like members, each with its parameters
                    // read the same way as constructor parameters.
                    info.Methods.Add((method, method.GetParameters().Select(Injectable.Of).ToArray()));
                }
            }
            return info;
        }

        /// <summary>
        /// Fields and properties never carry a default, so HasDefault stays false; Optional comes
        /// only from the attribute.
        /// </summary>
        static Injectable Member(Type type, string name, InjectAttribute attribute, Action<object, object> set) =>
            new Injectable { Type = type, Name = name, Id = attribute.Id, Optional = attribute.Optional, Set = set };
    }
}
