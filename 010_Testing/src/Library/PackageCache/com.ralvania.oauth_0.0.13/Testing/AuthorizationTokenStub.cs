/*
 * Test token whose expiry can be forced: Expired is true when its flag is set or ExpiresAt has
 * passed.
 */
using System;

namespace Ralvania.OAuth.Testing
{
    public class AuthorizationTokenStub : AuthorizationToken
    {
        private bool _expired;
        public AuthorizationTokenStub() { }
        public bool Expired
        {
            // Setting false cannot un-expire a token whose ExpiresAt is already past; the flag
            // only adds expiry.
            get => _expired || ExpiresAt < DateTime.Now;
            set => _expired = value;
        }
        public AuthorizationTokenStub(string access_token, int expires_in, string refresh_token, string scope,
            string token_type, bool expired = false) : base(access_token, expires_in, refresh_token, scope, token_type)
        {
            Expired = expired;
        }
    }
}
