/*
 * Lets tests switch authentication on and off; the stub services call Authenticate after the
 * network step, so a false flag fails them with Unauthorized.
 */
using System.Net;

namespace VALROVIA.Backend.UserBackend.Testing
{
    public class AuthenticatorStub : IAuthenticatorStub
    {
        public AuthenticatorStub(bool authenticated)
        {
            Authenticated = authenticated;
        }

        public bool Authenticated { get; set; }

        public void Authenticate()
        {
            if (!Authenticated)
                throw new BackendException(HttpStatusCode.Unauthorized, "The authenticator stub is not authenticated");
        }
    }
}
