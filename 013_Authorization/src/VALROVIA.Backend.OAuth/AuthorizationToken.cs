using System;
using System.Collections.Generic;

namespace VALROVIA.Backend.OAuth
{
    /// <summary>
    /// The tokens an <see cref="IOAuthManager"/> obtained, as the token endpoint grants them (RFC 6749 §5.1), and when.
    /// </summary>
    [Serializable]
    public class AuthorizationToken : Ralvania.OAuth.AuthorizationToken
    {
        public int ExpiresIn => expires_in;

        public DateTime IssuedAt => DateTimeOffset.FromUnixTimeSeconds(issued_at).LocalDateTime;

        public IEnumerable<string> Scope => scope?.Split(' ');

        public string TokenType => token_type;
    }
}
