using System.Collections.Generic;
using VALROVIA.Backend.Authenticator;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// Authenticates backend requests as the bearer of the OAuth manager's current token.
    /// </summary>
    public class OAuthenticator : IAuthenticator
    {
        private readonly IOAuthManager oauthManager;

        public OAuthenticator(IOAuthManager oauthManager)
        {
            this.oauthManager = oauthManager;
        }

        public bool CanAuthenticate => !string.IsNullOrEmpty(oauthManager.CurrentToken?.AccessToken);

        public void AuthenticateRequestHeaders(Dictionary<string, string> headers)
        {
            headers["Authorization"] = "Bearer " + oauthManager.CurrentToken.AccessToken;
        }
    }
}
