/*
 * Gets SAS URIs from a provider endpoint with a GET, either for one blob or for the whole
 * container, and returns the uri field of the JSON reply. Subclasses add request headers by
 * overriding GetHeaders.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Utilities;

namespace Ralvania.CloudStorage.SasProvider
{
    /// <summary>Asks the SAS provider at the URI for a blob's SAS (/sas/{resource path}) or the container's (/sas), as JSON {"uri"}.</summary>
    public class SasProviderService : ISasProviderService
    {
        /// <summary>
        /// Read with camelCase naming, so the JSON key uri maps to Uri.
        /// </summary>
        private class SasResult
        {
            public string Uri { get; set; }
        }

        private readonly string uri;
        private readonly int timeout;

        public SasProviderService(string uri, int timeout)
        {
            this.uri = uri?.TrimEnd('/');
            this.timeout = timeout;
        }

        public UniTask<string> GetBlobSas(string resourcePath, CancellationToken cancellationToken = default)
        {
            // Segments are escaped one by one, so slashes in the resource path stay path
            // separators.
            return GetSas($"{uri}/sas/{WebRequestUtility.EscapePath(resourcePath)}", cancellationToken);
        }

        public UniTask<string> GetContainerSas(CancellationToken cancellationToken = default)
        {
            return GetSas($"{uri}/sas", cancellationToken);
        }

        protected virtual IEnumerable<KeyValuePair<string, string>> GetHeaders()
        {
            return Enumerable.Empty<KeyValuePair<string, string>>();
        }

        private async UniTask<string> GetSas(string url, CancellationToken cancellationToken)
        {
            // There is no body, so no content type is needed. Progress is not reported for these
            // calls.
            var response = await WebRequestUtility.Send("GET", url, null, null, GetHeaders(), timeout, null, cancellationToken);
            return WebRequestUtility.FromJson<SasResult>(response.Data).Uri;
        }
    }
}
