using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// The tokens an <see cref="IOAuthManager"/> obtained, as the token endpoint grants them (RFC 6749 §5.1), and when.
    /// </summary>
    [Serializable]
    public class AuthorizationToken
    {
        [SerializeField]
        private string access_token;

        [SerializeField]
        private int expires_in;

        [SerializeField]
        private string refresh_token;

        [SerializeField]
        private string scope;

        [SerializeField]
        private string token_type;

        [SerializeField]
        private long issued_at = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public string AccessToken => access_token;

        public int ExpiresIn => expires_in;

        public DateTime IssuedAt => DateTimeOffset.FromUnixTimeSeconds(issued_at).LocalDateTime;

        public string RefreshToken => refresh_token;

        public IEnumerable<string> Scope => scope?.Split(' ');

        public string TokenType => token_type;
    }
}
