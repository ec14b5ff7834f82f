/*
 * Emulates the cloud storage contract in memory for one auth token. Each call first waits on the
 * network stub, which reports progress and honours cancellation. It then works on the storage
 * stub, using the token as the owner. Failures use the same status codes as the real services: 404
 * when the blob is missing, 409 when Create finds one already there, and 412 when a named version
 * does not match. Callers can therefore be tested against the same error handling.
 */
using System;
using System.Linq;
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

        public async UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            // With NetworkStub, a cancelled call throws here before any storage is read or
            // changed.
            await networkStub.Send(progress, cancellationToken);
            if (storageStub.Get(authToken, resourcePath) != null)
            {
                throw new CloudStorageException(409, $"{resourcePath} already exists");
            }

            return new UpdateResult { Md5Hash = storageStub.Set(authToken, resourcePath, create.Data, create.Metadata) };
        }

        public async UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            await networkStub.Send(progress, cancellationToken);
            return GetBlob(resourcePath);
        }

        public async UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            await networkStub.Send(progress, cancellationToken);
            // A null or empty Md5Hash skips the version check, so the update overwrites
            // unconditionally. A missing blob still throws 404, so Update never creates.
            CheckVersion(GetBlob(resourcePath), update.Md5Hash);
            return new UpdateResult { Md5Hash = storageStub.Set(authToken, resourcePath, update.Data, update.Metadata) };
        }

        public async UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            await networkStub.Send(progress, cancellationToken);
            var blob = GetBlob(resourcePath);
            return new MetadataResult { ResourcePath = resourcePath, Metadata = blob.Metadata, Md5Hash = blob.Md5Hash };
        }

        public async UniTask Delete(string resourcePath, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            await networkStub.Send(progress, cancellationToken);
            // Same rules as Update: the blob must exist, and a non-empty hash must match before it
            // is removed.
            CheckVersion(GetBlob(resourcePath), md5Hash);
            storageStub.Remove(authToken, resourcePath);
        }

        public async UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            await networkStub.Send(progress, cancellationToken);
            // ToList takes a snapshot of the owner's entries at this moment.
            return new MetadataListResult { Items = storageStub.List(authToken).ToList() };
        }

        private ReadResult GetBlob(string resourcePath)
        {
            // Get returns null for a missing blob, which becomes a 404 here.
            return storageStub.Get(authToken, resourcePath) ?? throw new CloudStorageException(404, $"{resourcePath} not found");
        }

        private static void CheckVersion(ReadResult blob, string md5Hash)
        {
            // Example: the stored hash is A; if the caller passes B, 412 is thrown; if the caller
            // passes null or empty, the check passes.
            if (!string.IsNullOrEmpty(md5Hash) && blob.Md5Hash != md5Hash)
            {
                throw new CloudStorageException(412, $"The blob is not at the version {md5Hash}");
            }
        }
    }
}
