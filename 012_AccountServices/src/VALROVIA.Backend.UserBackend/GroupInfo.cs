/*
 * Carries a class's id, name and join code. The public lowercase fields are what gets serialized,
 * and the JsonIgnore properties only wrap them so Json.NET doesn't write each value twice.
 */
using System;
using Newtonsoft.Json;

namespace VALROVIA.Backend.UserBackend
{
    /// <summary>
    /// A class: students join it with its code.
    /// </summary>
    [Serializable]
    public class GroupInfo
    {
        public string id;
        public string name;
        public string code;

        [JsonIgnore]
        public string Id { get => id; set => id = value; }

        [JsonIgnore]
        public string Name { get => name; set => name = value; }

        [JsonIgnore]
        public string Code { get => code; set => code = value; }
    }
}
