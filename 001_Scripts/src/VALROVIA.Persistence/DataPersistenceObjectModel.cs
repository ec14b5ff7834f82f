/*
 * The dictionary holds the live data, and the entries list mirrors it only for JsonUtility.
 * OnBeforeSerialize rebuilds entries from the dictionary, each tagged with its type and assembly
 * name. OnAfterDeserialize rebuilds the dictionary from them and empties the list. Json.NET
 * instead writes the dictionary through TypedValuesConverter, whose own serializer ignores the
 * caller's serializer settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;

namespace VALROVIA.Persistence
{
    // The key-value model of a data storage. Json.NET writes the dictionary, each value (and each member of it held
    // under a base type) with its type's name, so that it reads back the classes it was given; JsonUtility, which
    // cannot write a dictionary, writes the entries list.
    [Serializable]
    public class DataPersistenceObjectModel : ISerializationCallbackReceiver
    {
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
            /// Auto adds $type to objects whose runtime type differs from the declared object. Bare
            /// numbers cannot carry one, so they read back as long or double.
            /// </summary>
            private static readonly JsonSerializer typed = JsonSerializer.Create(new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            });

            public override void WriteJson(JsonWriter writer, Dictionary<string, object> value, JsonSerializer serializer)
            {
                typed.Serialize(writer, value, typeof(Dictionary<string, object>));
            }

            public override Dictionary<string, object> ReadJson(JsonReader reader, Type objectType, Dictionary<string, object> existingValue,
                bool hasExistingValue, JsonSerializer serializer)
            {
                return typed.Deserialize<Dictionary<string, object>>(reader);
            }
        }

        [JsonProperty("data")]
        [JsonConverter(typeof(TypedValuesConverter))]
        private Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>
        /// Json.NET skips this private field, which has no JsonProperty.
        /// </summary>
        [SerializeField]
        private List<Entry> entries = new List<Entry>();

        /// <summary>
        /// The live dictionary itself, so callers' changes are what gets serialized next.
        /// </summary>
        public Dictionary<string, object> GetData()
        {
            return data;
        }

        public void OnBeforeSerialize()
        {
            entries = new List<Entry>();

            foreach (var pair in data)
            {
                // Nulls have no type to record, so they come back as absent keys.
                if (pair.Value == null)
                    continue;

                var type = pair.Value.GetType();

                // Simple values become invariant text, so 0.5f becomes "0.5" in any culture; other
                // values become JsonUtility JSON.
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

            foreach (var entry in entries ?? new List<Entry>())
            {
                var type = Type.GetType(entry.type);

                // Type.GetType gives null for a name it cannot resolve. Enums are tested before
                // IsText, which also matches them, because Convert.ChangeType cannot make an enum.
                if (type == null)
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

            // Emptied so the list does not hold a second copy until the next OnBeforeSerialize.
            entries = new List<Entry>();
        }

        private static bool IsText(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal);
        }
    }
}
