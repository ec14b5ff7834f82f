using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;

namespace Ralvania.CloudStorage.SasProvider
{
    /// <summary>Blob calls through SAS URIs.</summary>
    public interface IBlobStorageService
    {
        /// <summary>Writes the blob: only a new one when md5Hash is null, else only over the version with that MD5.</summary>
        UniTask<UpdateResult> PutBlob(string sasUri, byte[] data, IDictionary<string, string> metadata, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default);

        UniTask<ReadResult> GetBlob(string sasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default);

        UniTask<MetadataResult> GetBlobMetadata(string sasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default);

        UniTask DeleteBlob(string sasUri, string md5Hash, IProgress<float> progress = null, CancellationToken cancellationToken = default);

        UniTask<MetadataListResult> ListBlobs(string containerSasUri, IProgress<float> progress = null, CancellationToken cancellationToken = default);
    }
}
