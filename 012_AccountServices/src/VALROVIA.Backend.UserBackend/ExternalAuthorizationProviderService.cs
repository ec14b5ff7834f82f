/*
 * Asks the backend for a token that belongs to one student id, with a GET on /students/{id}/token,
 * and unwraps the single token field of the JSON reply.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Persistence;

namespace VALROVIA.Backend.UserBackend
{
    public class ExternalAuthorizationProviderService : BackendService, IExternalAuthorizationProviderService
    {
        /// <summary>
        /// The field name must match the JSON key "token", or the deserialized value stays null.
        /// </summary>
        [Serializable]
        private class TokenResponse
        {
            public string token;
        }

        public ExternalAuthorizationProviderService(string host, ISerializor<string> serializor) : base(host, serializor)
        {
        }

        public async UniTask<string> GetAuthorizationToken(string userId, CancellationToken cancellationToken = default)
        {
            // Escaping keeps an id containing slashes or spaces inside one path segment; a null
            // userId throws ArgumentNullException before any request.
            var response = await Send<TokenResponse>("GET", "/students/" + Uri.EscapeDataString(userId) + "/token", null, cancellationToken);
            return response.token;
        }
    }
}
