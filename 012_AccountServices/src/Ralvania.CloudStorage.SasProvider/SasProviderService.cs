using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.CloudStorage.SasProvider
{
    public class SasProviderService : ISasProviderService
    {
        private readonly string uri;
        private readonly int timeout;

        public SasProviderService(string uri, int timeout)
        {
            this.uri = uri;
            this.timeout = timeout;
        }

        public UniTask<string> GetBlobSas(string resourcePath, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask<string> GetContainerSas(CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        protected virtual IEnumerable<KeyValuePair<string, string>> GetHeaders()
        {
            return Enumerable.Empty<KeyValuePair<string, string>>();
        }
    }
}
