using System;
using Newtonsoft.Json;

namespace VALROVIA.Backend.UserBackend
{
    /// <summary>
    /// Something the backend grants the current user.
    /// </summary>
    [Serializable]
    public class ClaimInfo
    {
        public string name;
        public string type;

        [JsonIgnore]
        public string Name { get => name; set => name = value; }

        [JsonIgnore]
        public string Type { get => type; set => type = value; }
    }
}
