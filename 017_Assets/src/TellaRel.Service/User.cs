/*
 * Account fields of a backend user; the type "stub" marks an anonymous user.
 */
using System;

namespace TellaRel.Service
{
    [Serializable]
    public class User
    {
        public string uuid;
        public string username;
        public string name;
        public string email;
        public string type;
        public UserAvatar avatar;

        public bool IsStub()
        {
            return type == "stub";
        }
    }
}
