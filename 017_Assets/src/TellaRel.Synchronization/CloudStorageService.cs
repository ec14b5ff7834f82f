using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.FrontEndProxy;
using Ralvania.Synchronization;
using TellaRel.Login;

namespace TellaRel.Synchronization
{
    /// <summary>
    /// The profiles' cloud storage behind the front-end proxy, authorized with the access token of the TellaRel login session.
    /// </summary>
    public class CloudStorageService : CloudStorageFrontEndProxyServiceBase, ICloudStorageServiceWithRefreshableToken
    {
        private readonly ILoginAccessController loginAccess;
        private readonly IAuthorizationTokenProvider tokenProvider;
        private string lastCheckedAccessToken;

        public CloudStorageService(ILoginAccessController loginAccess, IAuthorizationTokenProvider tokenProvider, string uri, int timeout = 20) : base(uri, timeout)
        {
            this.loginAccess = loginAccess;
            this.tokenProvider = tokenProvider;
        }

        // Asked again with the same token, the storage refused it: refresh it even if it has not expired.
        public async UniTask RefreshToken(CancellationToken cancellationToken)
        {
            var accessToken = tokenProvider.AuthorizationToken?.AccessToken;
            if (loginAccess.LoggedIn && (loginAccess.SessionExpired || accessToken == lastCheckedAccessToken))
            {
                await loginAccess.RefreshSession(cancellationToken);
            }

            lastCheckedAccessToken = tokenProvider.AuthorizationToken?.AccessToken;
        }

        protected override IEnumerable<KeyValuePair<string, string>> GetHeaders()
        {
            var token = tokenProvider.AuthorizationToken;
            if (token != null)
            {
                yield return new KeyValuePair<string, string>("Authorization", "Bearer " + token.AccessToken);
            }
        }
    }
}
