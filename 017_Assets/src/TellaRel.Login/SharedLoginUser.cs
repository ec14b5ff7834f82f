/*
 * Serializable record of one shared-login user: names, id, avatar, environment and OAuth data.
 */
using System;

namespace TellaRel.Login
{
    [Serializable]
    public class SharedLoginUser
    {
        public string name;
        public string username;
        public string uuid;
        public UserAvatar avatar;
        public string environment;
        public SharedLoginOauthData oauth;
    }
}
