/*
 * Defines value equality for authorization tokens so that two separate instances carrying the same
 * access token, expiry, issue time, refresh token, scopes and token type compare equal and hash
 * alike. Equals and GetHashCode read the same six fields, and both treat the scope list as an
 * ordered sequence, which keeps equal tokens on equal hash codes.
 */
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Backend.OAuth;

namespace TalreLin.AccountServices.Login.Utilities
{
    /// <summary>
    /// Handles equality of <see cref="AuthorizationToken"/>.
    /// </summary>
    public class AuthorizationTokenEqualityComparer : IEqualityComparer<AuthorizationToken>
    {
        public bool Equals(AuthorizationToken x, AuthorizationToken y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            // Requires the exact same runtime type, so a derived token never equals a base token
            // even when every field matches.
            if (x.GetType() != y.GetType()) return false;
            // Scopes are compared element by element in order, so scopes ["a","b"] and ["b","a"]
            // make the tokens unequal.
            return string.Equals(x.AccessToken, y.AccessToken) && x.ExpiresIn == y.ExpiresIn && x.IssuedAt.Equals(y.IssuedAt) && string.Equals(x.RefreshToken, y.RefreshToken) && ScopesEqual(x.Scope, y.Scope) && string.Equals(x.TokenType, y.TokenType);
        }

        public int GetHashCode(AuthorizationToken obj)
        {
            unchecked
            {
                // Null strings contribute 0, and each step multiplies by 397 before XOR-ing the
                // next field, so the field order affects the result.
                var hashCode = (obj.AccessToken != null ? obj.AccessToken.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ obj.ExpiresIn;
                hashCode = (hashCode * 397) ^ obj.IssuedAt.GetHashCode();
                hashCode = (hashCode * 397) ^ (obj.RefreshToken != null ? obj.RefreshToken.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ GetScopeHashCode(obj.Scope);
                hashCode = (hashCode * 397) ^ (obj.TokenType != null ? obj.TokenType.GetHashCode() : 0);
                return hashCode;
            }
        }

        private static bool ScopesEqual(IEnumerable<string> x, IEnumerable<string> y)
        {
            // Two null scopes are equal, but null and an empty list are not, since
            // ReferenceEquals(null, empty) is false.
            if (x == null || y == null) return ReferenceEquals(x, y);
            return Enumerable.SequenceEqual(x, y);
        }

        private static int GetScopeHashCode(IEnumerable<string> scope)
        {
            if (scope == null) return 0;
            unchecked
            {
                // The seed of 17 makes an empty scope hash to 17 rather than 0, matching the
                // null-versus-empty distinction in ScopesEqual.
                var hashCode = 17;
                foreach (var item in scope)
                {
                    hashCode = (hashCode * 31) + (item != null ? item.GetHashCode() : 0);
                }
                return hashCode;
            }
        }
    }
}
