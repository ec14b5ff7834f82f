using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.Stubs
{
    /// <summary>A cloud storage service on an in-memory storage, where the blobs belong to its auth token.</summary>
    public class CloudStorageServiceStub : ICloudStorageService
    {
        private readonly string authToken;
        private readonly INetworkStub networkStub;
        private readonly ICloudStorageStub storageStub;

        public CloudStorageServiceStub(string authToken, INetworkStub networkStub, ICloudStorageStub storageStub)
        {
            this.authToken = authToken;
            this.networkStub = networkStub;
            this.storageStub = storageStub;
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
