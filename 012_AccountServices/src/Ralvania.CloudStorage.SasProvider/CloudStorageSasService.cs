/*
 * Implements the cloud storage contract in two steps per call. It first asks the SAS provider for
 * a signed URI: for the blob at the resource path, or for the whole container when listing. It
 * then hands that URI to the blob storage service. Create passes a null version, so the write
 * succeeds only for a new blob. Update passes the caller's MD5, which makes the write conditional
 * on that version.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.SasProvider
{
    /// <summary>The cloud storage through SAS URIs: the provider signs each call, the blob storage makes it.</summary>
    public class CloudStorageSasService : ICloudStorageService
    {
        private readonly ISasProviderService sasProviderService;
        private readonly IBlobStorageService blobStorageService;

        public CloudStorageSasService(ISasProviderService sasProviderService, IBlobStorageService blobStorageService)
        {
            this.sasProviderService = sasProviderService;
            this.blobStorageService = blobStorageService;
        }

        public async UniTask<UpdateResult> Create(CreateRequest create, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            // A fresh SAS is requested for every call; none is kept between calls.
            var sas = await sasProviderService.GetBlobSas(resourcePath, cancellationToken);
            // A null md5Hash makes PutBlob send If-None-Match, so the write fails if a blob
            // already exists.
            return await blobStorageService.PutBlob(sas, create.Data, create.Metadata, null, progress, cancellationToken);
        }

        public async UniTask<ReadResult> Read(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var sas = await sasProviderService.GetBlobSas(resourcePath, cancellationToken);
            return await blobStorageService.GetBlob(sas, progress, cancellationToken);
        }

        public async UniTask<UpdateResult> Update(UpdateRequest update, string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var sas = await sasProviderService.GetBlobSas(resourcePath, cancellationToken);
            // A null Md5Hash here also turns the update into a create-only write, just as in
            // Create.
            return await blobStorageService.PutBlob(sas, update.Data, update.Metadata, update.Md5Hash, progress, cancellationToken);
        }

        public async UniTask<MetadataResult> GetMetadata(string resourcePath, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var sas = await sasProviderService.GetBlobSas(resourcePath, cancellationToken);
            var metadata = await blobStorageService.GetBlobMetadata(sas, progress, cancellationToken);
            // The blob service reads only headers and leaves ResourcePath unset, so it is filled
            // in from the request.
            metadata.ResourcePath = resourcePath;
            return metadata;
        }

        public async UniTask Delete(string resourcePath, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var sas = await sasProviderService.GetBlobSas(resourcePath, cancellationToken);
            await blobStorageService.DeleteBlob(sas, md5Hash, progress, cancellationToken);
        }

        public async UniTask<MetadataListResult> GetMetadataList(IProgress<float> progress = null, CancellationToken cancellationToken = default)
        {
            var sas = await sasProviderService.GetContainerSas(cancellationToken);
            // The container SAS covers the listing; each item's ResourcePath is the blob name from
            // the list.
            return await blobStorageService.ListBlobs(sas, progress, cancellationToken);
        }
    }
}
