using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.CloudStorage.SasProvider
{
    /// <summary>Hands out shared access signature (SAS) URIs to the blob storage.</summary>
    public interface ISasProviderService
    {
        /// <summary>A URI that reads, writes and deletes the blob at the resource path.</summary>
        UniTask<string> GetBlobSas(string resourcePath, CancellationToken cancellationToken = default);

        /// <summary>A URI that lists the caller's blobs.</summary>
        UniTask<string> GetContainerSas(CancellationToken cancellationToken = default);
    }
}
