using System;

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

        public string Id { get => id; set => id = value; }

        public string Name { get => name; set => name = value; }

        public string Code { get => code; set => code = value; }
    }
}
