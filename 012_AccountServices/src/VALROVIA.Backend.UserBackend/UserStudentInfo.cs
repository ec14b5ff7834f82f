/*
 * A student as JSON: the fields id and userName are serialized, and the read-only properties are
 * ignored. Equality and hashing use both values, so the same id with another name counts as
 * different.
 */
using System;
using Newtonsoft.Json;

namespace VALROVIA.Backend.UserBackend
{
    [Serializable]
    public class UserStudentInfo : IUserInfo
    {
        public string id;
        public string userName;

        /// <summary>
        /// Parameterless constructor lets deserializers create the object and then fill the fields.
        /// </summary>
        public UserStudentInfo()
        {
        }

        public UserStudentInfo(string id, string userName)
        {
            this.id = id;
            this.userName = userName;
        }

        [JsonIgnore]
        public string Id => id;

        [JsonIgnore]
        public string UserName => userName;

        public override bool Equals(object obj) => obj is UserStudentInfo other && id == other.id && userName == other.userName;

        public override int GetHashCode() => (id, userName).GetHashCode();

        public override string ToString() => $"student {id} ({userName})";
    }
}
