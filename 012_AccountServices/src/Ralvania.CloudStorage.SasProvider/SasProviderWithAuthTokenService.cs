/*
 * Adds a bearer Authorization header with the given token to every SAS provider request, on top of
 * the base class headers.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ralvania.CloudStorage.SasProvider
{
    public class SasProviderWithAuthTokenService : SasProviderService
    {
        private readonly string authToken;

        public SasProviderWithAuthTokenService(string uri, string authToken, int timeout)
            : base(uri, timeout)
        {
            this.authToken = authToken;
        }

        protected override IEnumerable<KeyValuePair<string, string>> GetHeaders()
        {
            // Appends rather than replaces, so any headers from the base class are kept.
            return base.GetHeaders().Append(new KeyValuePair<string, string>("Authorization", $"Bearer {authToken}"));
        }
    }
}
