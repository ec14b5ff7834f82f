/*
 * Keeps one dictionary as the live state and uses the entries list only as a passing copy for
 * Unity's serializer. OnBeforeSerialize fills the list from the dictionary right before a write,
 * and OnAfterDeserialize rebuilds the dictionary from it right after a read and then empties it.
 * Json.NET sees only the data member, marked JsonProperty, and routes it through
 * TypedValuesConverter. Both paths ask IsSaved which types a read may create.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace VALROVIA.Persistence
{
    // The key-value model of a data storage. Json.NET writes the dictionary, each value (and each member of it held
    // under a base type) with its type's name, so that it reads back the classes it was given; JsonUtility, which
    // cannot write a dictionary, writes the entries list. Either reads back only the types that the program saves.
    [Serializable]
    public class DataPersistenceObjectModel : ISerializationCallbackReceiver
    {
        /// <summary>
        /// One dictionary pair in a form JsonUtility can write. It holds the value's type as full
        /// name plus assembly name, and the value as invariant-culture text for IsText types or as
        /// JsonUtility JSON for the rest.
        /// </summary>
        [Serializable]
        private class Entry
        {
            public string key;
            public string type;
            public string value;
        }

        private class TypedValuesConverter : JsonConverter<Dictionary<string, object>>
        {
            /// <summary>
            /// The converter uses its own serializer, not the one passed in, so
            /// TypeNameHandling.Auto and the binder apply whatever the outer settings are. Auto
            /// tags a value with $type only where its runtime type differs from the declared
            /// object. Strings and numbers are written bare and read back as Json.NET's default
            /// types, so an int comes back as a long.
            /// </summary>
            private static readonly JsonSerializer typed = JsonSerializer.Create(new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new SavedTypesBinder()
            });

            public override void WriteJson(JsonWriter writer, Dictionary<string, object> value, JsonSerializer serializer)
            {
                // Giving Dictionary<string, object> as the declared type means the root itself
                // gets no $type and only the values are tagged.
                typed.Serialize(writer, value, typeof(Dictionary<string, object>));
            }

            public override Dictionary<string, object> ReadJson(JsonReader reader, Type objectType, Dictionary<string, object> existingValue,
                bool hasExistingValue, JsonSerializer serializer)
            {
                // Reading uses the same serializer, so every $type inside goes through
                // SavedTypesBinder. A refused type stops the whole read with an exception.
                return typed.Deserialize<Dictionary<string, object>>(reader);
            }
        }

        private class SavedTypesBinder : DefaultSerializationBinder
        {
            /// <summary>
            /// The base binder resolves the name to a Type first, and the check runs on that Type.
            /// A refused type throws before any instance of it is built.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsSaved(type))
                    throw new JsonSerializationException($"{type} is not a type that the program saves");
                return type;
            }
        }

        /// <summary>
        /// The live state. GetData hands out this same instance, so what callers put in it is what
        /// the next save writes.
        /// </summary>
        [JsonProperty("data")]
        [JsonConverter(typeof(TypedValuesConverter))]
        private Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>
        /// Rebuilt on each write and emptied after each read, so between Unity passes it holds no
        /// second copy of data.
        /// </summary>
        [SerializeField]
        private List<Entry> entries = new List<Entry>();

        /// <summary>
        /// Returns the dictionary itself, not a copy.
        /// </summary>
        public Dictionary<string, object> GetData()
        {
            return data;
        }

        public void OnBeforeSerialize()
        {
            // A new list each time, so keys removed from data since the last write do not linger
            // in it.
            entries = new List<Entry>();

            foreach (var pair in data)
            {
                // A null value has no runtime type to record, so it is dropped; a key set to null
                // reads back as absent.
                if (pair.Value == null)
                    continue;

                var type = pair.Value.GetType();

                entries.Add(new Entry
                {
                    key = pair.Key,
                    type = type.FullName + ", " + type.Assembly.GetName().Name,
                    value = IsText(type) ? Convert.ToString(pair.Value, CultureInfo.InvariantCulture) : JsonUtility.ToJson(pair.Value)
                });
            }
        }

        public void OnAfterDeserialize()
        {
            data = new Dictionary<string, object>();

            // A missing list reads as empty.
            foreach (var entry in entries ?? new List<Entry>())
            {
                var type = Type.GetType(entry.type);

                // An unresolved or refused type keeps the raw string under its key. The caller
                // gets a string instead of the saved type, and a later save records it as a
                // string.
                if (type == null || !IsSaved(type))
                {
                    Debug.LogWarning($"{nameof(DataPersistenceObjectModel)}: unknown type {entry.type} of {entry.key}, kept as text");
                    data[entry.key] = entry.value;
                }
                else if (type.IsEnum)
                    data[entry.key] = Enum.Parse(type, entry.value);
                else if (IsText(type))
                    data[entry.key] = Convert.ChangeType(entry.value, type, CultureInfo.InvariantCulture);
                else
                    data[entry.key] = JsonUtility.FromJson(entry.value, type);
            }

            // Emptied once data is rebuilt, so the list does not keep a stale copy until the next
            // write.
            entries = new List<Entry>();
        }

        // The program's own classes, and the primitives, arrays and System collections of them: no other class of the
        // framework, whose constructors and setters a save must not run
        private static bool IsSaved(Type type)
        {
            // An array is judged by its element type, recursively, so int[][] passes because int
            // does.
            if (type.IsArray)
                return IsSaved(type.GetElementType());
            // A System.Collections.Generic type passes only if each type argument passes.
            // Dictionary<string, List<int>> passes, while List<Uri> fails because Uri lies in
            // System and is not text.
            if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
                return type.GetGenericArguments().All(IsSaved);

            var space = type.Namespace ?? string.Empty;
            // Types outside System and Microsoft pass, including types with no namespace; inside
            // them only IsText types pass. The match is on "System" exactly or a "System." prefix,
            // so a namespace named SystemTools still passes.
            return IsText(type) || space != "System" && !space.StartsWith("System.") && !space.StartsWith("Microsoft.");
        }

        private static bool IsText(Type type)
        {
            // decimal is listed on its own because .NET does not count it as a primitive, yet
            // Convert handles it as text.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }
    }
}
