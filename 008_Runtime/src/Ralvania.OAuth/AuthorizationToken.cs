using System;
using UnityEngine;

namespace Ralvania.OAuth
{
    /// <summary>
    /// The tokens the token endpoint grants, with the time they were received (RFC 6749 §5.1).
    /// </summary>
    [Serializable]
    public class AuthorizationToken
    {
        [SerializeField]
        protected string access_token;

        [SerializeField]
        protected int expires_in;

        [SerializeField]
        protected string refresh_token;

        [SerializeField]
        protected string scope;

        [SerializeField]
        protected string token_type;

        [SerializeField]
        protected string id_token;

        [SerializeField]
        protected string device_secret;

        [SerializeField]
        protected long issued_at = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public AuthorizationToken() { }

        public AuthorizationToken(string access_token, int expires_in, string refresh_token, string scope, string token_type)
        {
            this.access_token = access_token;
            this.expires_in = expires_in;
            this.refresh_token = refresh_token;
            this.scope = scope;
            this.token_type = token_type;
        }

        public string AccessToken => access_token;

        public string RefreshToken => refresh_token;

        public DateTime ExpiresAt => DateTimeOffset.FromUnixTimeSeconds(issued_at + expires_in).LocalDateTime;

        // OpenID Connect's id token and the device secret of native SSO, which a token exchange trades for new tokens.
        public string IdToken => id_token;

        public string DeviceSecret => device_secret;

        /// <summary>
        /// Takes the tokens of a newer grant for the same session; the id token and device secret stay when it has none.
        /// </summary>
        public void Refresh(AuthorizationToken refreshed)
        {
            access_token = refreshed.access_token;
            expires_in = refreshed.expires_in;
            refresh_token = String.IsNullOrEmpty(refreshed.refresh_token) ? refresh_token : refreshed.refresh_token;
            scope = refreshed.scope;
            token_type = refreshed.token_type;
            issued_at = refreshed.issued_at;
            id_token = String.IsNullOrEmpty(refreshed.id_token) ? id_token : refreshed.id_token;
            device_secret = String.IsNullOrEmpty(refreshed.device_secret) ? device_secret : refreshed.device_secret;
        }
    }
}
