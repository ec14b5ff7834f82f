using System;
using VALROVIA.Backend.Authenticator;

namespace TellaRel.Login
{
    /// <summary>
    /// Hands the backend clients the authenticator of the logged-in user, each time it changes (null after a logout).
    /// </summary>
    public interface IAuthenticatorProvider
    {
        event Action<IAuthenticator> OnAuthenticatorSet;
    }
}
