/*
 * Serializable OAuth fields stored with a shared-login user.
 */
using System;

namespace TellaRel.Login
{
    [Serializable]
    public class SharedLoginOauthData
    {
        public string device_secret;
        public long expires;
        public string id_token;
    }
}
