using System;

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

        public string Name { get => name; set => name = value; }

        public string Type { get => type; set => type = value; }
    }
}
