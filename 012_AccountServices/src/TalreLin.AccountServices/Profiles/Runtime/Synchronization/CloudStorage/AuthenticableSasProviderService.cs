/*
 * SAS provider client that merges the base class headers with those added by the assigned
 * authenticator on each request.
 */
using Ralvania.CloudStorage.SasProvider;
using System.Collections.Generic;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class AuthenticableSasProviderService : SasProviderService, IAuthenticableSasProviderService
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public AuthenticableSasProviderService(string uri, int timeout) : base(uri, timeout)
        {
        }

        public IAuthenticator Authenticator { get; set; }

        protected override IEnumerable<KeyValuePair<string, string>> GetHeaders()
        {
            headers.Clear();
            // Base headers are copied first. Dictionary.Add throws if the authenticator then adds
            // a key that is already present, such as a base Authorization header.
            foreach (var header in base.GetHeaders())
            {
                headers.Add(header.Key, header.Value);
            }

            Authenticator.AuthenticateRequestHeaders(headers);

            return headers;
        }
    }
}
