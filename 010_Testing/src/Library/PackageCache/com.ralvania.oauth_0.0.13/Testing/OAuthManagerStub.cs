/*
 * Stands in for an OAuth manager with canned results: login and refresh both return the one stored
 * token, or throw OAuthException when the error flag is set, while revoke only logs a message.
 * Both fields are serialized, so Unity can supply them from the inspector as well as through the
 * constructor.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Ralvania.OAuth.Testing
{
    [System.Serializable]
    public class OAuthManagerStub : IOAuthManager
    {
        [SerializeField]
        private AuthorizationToken token;

        [SerializeField]
        private bool error;

        public OAuthManagerStub(AuthorizationToken token, bool error)
        {
            this.token = token;
            this.error = error;
        }

        public async UniTask<AuthorizationToken> LoginWithOAuth(
            Dictionary<string, string> additionalHeadersParameters,
            CancellationToken cancellationToken = default)
        {
            if (error)
            {
                throw new OAuthException("Error");
            }
            
            // Headers and the cancellation token are ignored; the same token instance comes back
            // every call.
            return token;
        }
        
        public async UniTask<AuthorizationToken> RefreshToken(string refreshToken,
            Dictionary<string, string> additionalHeadersParameters, CancellationToken cancellationToken = default)
        {
            if (error)
            {
                throw new OAuthException("Error");
            }
            
            // The refreshToken argument is not checked, so refreshing yields exactly what login
            // does.
            return token;
        }    
        
        public async UniTask RevokeToken(AuthorizationToken authorizationToken,
            Dictionary<string, string> additionalHeadersParameters,
            CancellationToken cancellationToken = default)
        {
            // Ignores the error flag and makes no request.
            Debug.Log("Pretend our token was revoked here.");
        }
    }
}
