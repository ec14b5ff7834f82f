/*
 * A teacher as JSON: only the fields id and userName are serialized. Equals checks the type first,
 * so a teacher never equals a student that has the same id and name.
 */
using System;
using Newtonsoft.Json;

namespace VALROVIA.Backend.UserBackend
{
    [Serializable]
    public class UserTeacherInfo : IUserInfo
    {
        public string id;
        public string userName;

        /// <summary>
        /// Parameterless constructor lets deserializers create the object and fill its fields
        /// afterwards.
        /// </summary>
        public UserTeacherInfo()
        {
        }

        public UserTeacherInfo(string id, string userName)
        {
            this.id = id;
            this.userName = userName;
        }

        [JsonIgnore]
        public string Id => id;

        [JsonIgnore]
        public string UserName => userName;

        public override bool Equals(object obj) => obj is UserTeacherInfo other && id == other.id && userName == other.userName;

        public override int GetHashCode() => (id, userName).GetHashCode();

        public override string ToString() => $"teacher {id} ({userName})";
    }
}
