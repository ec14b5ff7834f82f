/*
 * Talks to the backend through requests built by RequestBuilder, giving every request the same
 * timeout. CreateStubUser sends two posts in order, because the second needs the code that the
 * first returns, and a cancelled token can stop the chain between them. MigrateStubUser is a
 * single post with no body, authorized with the source user's token.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.OAuth;
using UnityEngine;

namespace TellaRel.Service
{
    /// <summary>
    /// Creates anonymous (stub) backend users, and moves a stub user's data to an account.
    /// POST {userDataEndpoint}/stub, form client_id and redirect_uri, answers {"uuid","code"}; the code is exchanged at
    /// {tokenEndpoint} (grant_type=authorization_code, code, client_id, redirect_uri) for the stub user's token.
    /// POST {userDataEndpoint}/{sourceUserId}/migrate/{destinationUserId} with the stub user's bearer token migrates it.
    /// </summary>
    public class StubUserService
    {
        /// <summary>
        /// Only code is used afterwards; uuid is only logged.
        /// </summary>
        [Serializable]
        private class StubUserResponse
        {
            public string uuid;
            public string code;
        }

        private readonly string clientId;
        private readonly string redirectUri;
        private readonly string userDataEndpoint;
        private readonly string tokenEndpoint;
        /// <summary>
        /// Passed unchanged to every request that RequestBuilder builds.
        /// </summary>
        private readonly int timeout;

        public StubUserService(string clientId, string redirectUri, string userDataEndpoint, string tokenEndpoint,
            int timeout)
        {
            this.clientId = clientId;
            this.redirectUri = redirectUri;
            this.userDataEndpoint = userDataEndpoint;
            this.tokenEndpoint = tokenEndpoint;
            this.timeout = timeout;
        }

        public async UniTask<AuthorizationToken> CreateStubUser(CancellationToken cancellationToken = default)
        {
            var createForm = new WWWForm();
            createForm.AddField("client_id", clientId);
            createForm.AddField("redirect_uri", redirectUri);

            var createRequest = RequestBuilder.BuildRequest("POST", userDataEndpoint + "/stub", timeout)
                .AppendFormData(createForm);
            // The response is read only after this await completes; cancellation ends the wait.
            await createRequest.SendWebRequest().WithCancellation(cancellationToken);
            var stubUser = createRequest.DeserializeJsonResponse<StubUserResponse>();
            Debug.Log("Stub user created: " + stubUser.uuid);

            var tokenForm = new WWWForm();
            tokenForm.AddField("grant_type", "authorization_code");
            // The code returned by the stub call is the authorization code, exchanged here for the
            // token as in the OAuth code grant.
            tokenForm.AddField("code", stubUser.code);
            tokenForm.AddField("client_id", clientId);
            tokenForm.AddField("redirect_uri", redirectUri);

            var tokenRequest = RequestBuilder.BuildRequest("POST", tokenEndpoint, timeout)
                .AppendFormData(tokenForm);
            await tokenRequest.SendWebRequest().WithCancellation(cancellationToken);
            // The token returned belongs to the newly created stub user.
            return tokenRequest.DeserializeJsonResponse<AuthorizationToken>();
        }

        public async UniTask MigrateStubUser(string sourceUserId, string sourceUserAccessToken, string destinationUserId,
            CancellationToken cancellationToken = default)
        {
            // Both IDs are escaped with Uri.EscapeDataString, so a slash or another reserved
            // character stays inside its own path segment instead of adding segments.
            var request = RequestBuilder.BuildRequest("POST",
                $"{userDataEndpoint}/{Uri.EscapeDataString(sourceUserId)}/migrate/{Uri.EscapeDataString(destinationUserId)}",
                timeout);
            // The request is authorized as the source (stub) user, not as the destination user.
            request.SetRequestHeader("Authorization", "Bearer " + sourceUserAccessToken);
            // Nothing is read from the response; the task completes when the request ends.
            await request.SendWebRequest().WithCancellation(cancellationToken);
        }
    }
}
