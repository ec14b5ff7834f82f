// Stand-in for Unity's serialization rules: which fields Unity keeps, their non-null defaults, Instantiate's copy,
// and JsonUtility, which hands on to Newtonsoft.Json (part of the Unity engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class FieldSerializer
    {
        /// <summary>
        /// New defaults stop 7 levels down and deeper class fields stay null, unlike Unity, whose
        /// serialization depth limit is 10 levels.
        /// </summary>
        const int MaxDepth = 7;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                fields.InsertRange(0, t.GetFields(Engine.AnyInstance | BindingFlags.DeclaredOnly).Where(IsSerialized));
            }
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) fields.AddRange(t.GetFields(Engine.AnyInstance | BindingFlags.DeclaredOnly).Where(f => f.IsDefined(typeof(SerializeField))));
            }
            return fields;
        }

        static bool IsSerialized(FieldInfo field) =>
            !field.IsStatic && !field.IsInitOnly && !field.IsLiteral && !field.IsNotSerialized
            && (field.IsPublic || field.IsDefined(typeof(SerializeField)))
            && IsSerializableType(field.FieldType, true);

        static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (allowCollection && type.IsArray) return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            if (allowCollection && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(type.GetGenericArguments()[0], false);
            if (type.IsGenericType && !(typeof(Delegate).IsAssignableFrom(type)) && type.Assembly == typeof(Object).Assembly) return true;
            return type.IsSerializable && !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.IsGenericType && type.Namespace?.StartsWith("System") == true);
        }

        static bool IsPlainSerializableClass(Type type) =>
            type.IsClass && type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && !type.IsArray && !typeof(IList).IsAssignableFrom(type)
            && type.GetConstructor(Engine.AnyInstance, null, Type.EmptyTypes, null) != null;

        // Unity never leaves a serialized string, list, array or [Serializable] class field null.
        internal static void FillDefaults(object target, int depth = 0)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null || field.FieldType.IsValueType || typeof(Object).IsAssignableFrom(field.FieldType)) continue;
                object value = NewDefault(field.FieldType, depth);
                if (value != null) field.SetValue(target, value);
            }
        }

        static object NewDefault(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(IList).IsAssignableFrom(type)) return Activator.CreateInstance(type);
            if (depth >= MaxDepth || !IsPlainSerializableClass(type)) return null;
            object value = Activator.CreateInstance(type, true);
            FillDefaults(value, depth + 1);
            return value;
        }

        internal static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }
            if (value.GetType().IsValueType || !IsPlainSerializableClass(value.GetType())) return value;
            object instance = Activator.CreateInstance(value.GetType(), true);
            CopySerializedFields(value, instance, map);
            return instance;
        }

        internal static readonly JsonSerializerSettings JsonSettings = new()
        {
            ContractResolver = new UnityContractResolver(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        // A Resources .json asset names the assets that its fields reference by their Resources paths.
        internal static readonly JsonSerializerSettings AssetJsonSettings = new()
        {
            ContractResolver = new UnityContractResolver { WithReferences = true },
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new AssetReferenceConverter() },
        };

        sealed class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.Value is string path) return Resources.Load(path, objectType);
                reader.Skip();
                return null;
            }
        }

        // JsonUtility's rules: the serialized fields only, no properties, no references to engine objects.
        sealed class UnityContractResolver : DefaultContractResolver
        {
            internal bool WithReferences;

            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                (objectType.Assembly == typeof(Object).Assembly && objectType.IsValueType
                    ? objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsNotSerialized)
                    : SerializedFields(objectType))
                .Where(f => WithReferences || !typeof(Object).IsAssignableFrom(f.FieldType))
                .Cast<MemberInfo>()
                .ToList();

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, FieldSerializer.JsonSettings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            return JsonConvert.DeserializeObject(json, type, FieldSerializer.JsonSettings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, FieldSerializer.JsonSettings);
    }
}
