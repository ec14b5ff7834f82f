using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.SasProvider
{
    public class BlobStorageService : IBlobStorageService
    {
        private readonly int timeout;

        public BlobStorageService(int timeout = 20)
        {
            this.timeout = timeout;
        }

        public UniTask<UpdateResult> PutBlob(string sasUri, byte[] data, IDictionary<string, string> metadata, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask<ReadResult> GetBlob(string sasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask<MetadataResult> GetBlobMetadata(string sasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask DeleteBlob(string sasUri, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }

        public UniTask<MetadataListResult> ListBlobs(string containerSasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException();
        }
    }
}
