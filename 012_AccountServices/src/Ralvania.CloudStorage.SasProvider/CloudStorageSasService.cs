using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.SasProvider
{
    public class CloudStorageSasService : ICloudStorageService
    {
        private readonly ISasProviderService sasProviderService;
        private readonly IBlobStorageService blobStorageService;

        public CloudStorageSasService(ISasProviderService sasProviderService, IBlobStorageService blobStorageService)
        {
            this.sasProviderService = sasProviderService;
            this.blobStorageService = blobStorageService;
        }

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
