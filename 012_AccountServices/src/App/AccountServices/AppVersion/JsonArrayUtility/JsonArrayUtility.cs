/*
 * Converts between JSON arrays and C# arrays with Unity's JsonUtility, which only handles objects:
 * reading wraps the array in an items object, and writing strips that wrapper off again with a
 * regex.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace TalreLin.AccountServices.AppVersion.JsonArrayUtility
{
    public static class JsonArrayUtility
    {
        /// <summary>
        /// Captures everything after "items": up to the final closing brace; (?s) lets the capture
        /// span the newlines that prettyPrint adds.
        /// </summary>
        private const string replacementPattern = @"(?s)^\s*{\s*""items"":\s*(?<json>.+?)\s*}\s*$";
        private const string replacer = "${json}";

         public static T[] FromJsonArray<T>(string json)
        {
            var valueToOverride = "{\"items\": " + json + "}";

            return JsonUtility.FromJson<JsonArrayWrapper<T>>(valueToOverride).items;
        }

        public static string ToJsonArray<T>(T[] array, bool prettyPrint = false)
        {
            var json = JsonUtility.ToJson(new JsonArrayWrapper<T> { items = array }, prettyPrint);

            return Regex.Replace(json, replacementPattern, replacer);
        }

        [Serializable]
        private class JsonArrayWrapper<T>
        {
            [SerializeField]
            public T[] items;
        }
    }
}
