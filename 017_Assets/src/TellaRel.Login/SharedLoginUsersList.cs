using System;

namespace TellaRel.Login
{
    /// <summary>
    /// The shared keystore's document: the users with an account, and the stub (anonymous) users, of every environment.
    /// </summary>
    [Serializable]
    public class SharedLoginUsersList
    {
        public SharedLoginUser[] users = new SharedLoginUser[0];
        public SharedLoginUser[] stubUsers = new SharedLoginUser[0];
    }
}
