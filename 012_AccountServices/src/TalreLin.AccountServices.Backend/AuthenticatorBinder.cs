/*
 * Building it does the whole job: it assigns the same authenticator to each IAuthenticable passed
 * in, replacing whatever each one held.
 */
using System.Collections.Generic;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Backend
{
    /// <summary>
    /// Gives every backend client the one authenticator.
    /// </summary>
    public class AuthenticatorBinder
    {
        public AuthenticatorBinder(IAuthenticator authenticator, IEnumerable<IAuthenticable> authenticables)
        {
            foreach (var authenticable in authenticables)
                authenticable.Authenticator = authenticator;
        }
    }
}
