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
    }
}
