/*
 * Implements the manager interface by handing each operation to a new OAuthAuthentication built
 * from the settings given to the constructor. Every call passes that same stored settings
 * instance, so the manager itself keeps no other state between calls. No authentication object
 * outlives a call: the using declaration disposes it when the method ends, whether the awaited
 * operation completes or throws.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.OAuth
{
    public class OAuthManager : IOAuthManager
    {
        private OAuthSettings settings;

        public OAuthManager(OAuthSettings settings)
        {
            this.settings = settings;
        }

        // LOG-IN / first authorization grant
        public async UniTask<AuthorizationToken> LoginWithOAuth(Dictionary<string, string> additionalHeadersParameters, CancellationToken cancellationToken = default)
        {
            using OAuthAuthentication oauth = new OAuthAuthentication(settings);
            // Awaiting here, rather than returning the task directly, keeps the authentication
            // object alive until the browser flow finishes; disposal only happens afterward.
            return await oauth.PerformBrowserAuthentication(additionalHeadersParameters, cancellationToken);
        }

        // REFRESH / use of the refresh token
        public async UniTask<AuthorizationToken> RefreshToken(string refreshToken, Dictionary<string, string> additionalHeadersParameters, CancellationToken cancellationToken = default)
        {
            using OAuthAuthentication oauth = new OAuthAuthentication(settings);
            return await oauth.RefreshAccessToken(refreshToken, additionalHeadersParameters, cancellationToken);
        }

        // LOG-OUT / token revocation
        public async UniTask RevokeToken(AuthorizationToken authorizationToken, Dictionary<string, string> additionalHeadersParameters, CancellationToken cancellationToken = default)
        {
            using OAuthAuthentication oauth = new OAuthAuthentication(settings);
            await oauth.RevokeAuthorizationTokens(authorizationToken, additionalHeadersParameters, cancellationToken);
        }
    }
}
