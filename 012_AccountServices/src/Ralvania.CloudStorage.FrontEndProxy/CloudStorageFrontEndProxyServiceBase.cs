using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.FrontEndProxy
{
    /// <summary>The cloud storage behind the front-end proxy at the URI; subclasses give the request headers (authorization).</summary>
    public abstract class CloudStorageFrontEndProxyServiceBase : ICloudStorageService
    {
        private readonly string uri;
        private readonly int timeout;

        protected CloudStorageFrontEndProxyServiceBase(string uri, int timeout)
        {
            this.uri = uri;
            this.timeout = timeout;
        }

        protected abstract IEnumerable<KeyValuePair<string, string>> GetHeaders();

        public UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask Delete(string resourcePath, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }
    }
}
