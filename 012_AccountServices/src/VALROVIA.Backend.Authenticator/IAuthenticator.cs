/*
 * Adds authentication headers to a request's header dictionary, when it can authenticate.
 */
using System.Collections.Generic;

namespace VALROVIA.Backend.Authenticator
{
    public interface IAuthenticator
    {
        bool CanAuthenticate { get; }

        void AuthenticateRequestHeaders(Dictionary<string, string> headers);
    }
}
