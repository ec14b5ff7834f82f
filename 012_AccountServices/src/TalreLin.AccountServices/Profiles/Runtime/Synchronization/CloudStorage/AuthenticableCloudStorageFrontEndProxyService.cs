/*
 * Cloud storage proxy client whose request headers come entirely from the assigned authenticator.
 */
using Ralvania.CloudStorage.FrontEndProxy;
using System.Collections.Generic;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class AuthenticableCloudStorageFrontEndProxyService : CloudStorageFrontEndProxyServiceBase, IAuthenticableCloudStorageService
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public AuthenticableCloudStorageFrontEndProxyService(string uri, int timeout = 20) : base(uri, timeout)
        {
        }

        public IAuthenticator Authenticator { get; set; }

        protected override IEnumerable<KeyValuePair<string, string>> GetHeaders()
        {
            // The reused dictionary is cleared first so the previous request's headers do not
            // carry over. Authenticator must be set before any request, and no base headers are
            // included.
            headers.Clear();
            
            Authenticator.AuthenticateRequestHeaders(headers);

            return headers;
        }
    }
}
