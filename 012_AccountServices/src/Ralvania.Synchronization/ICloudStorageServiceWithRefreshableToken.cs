/*
 * A cloud storage service whose auth token can be refreshed on demand, asynchronously and with
 * cancellation.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage;

namespace Ralvania.Synchronization
{
    public interface ICloudStorageServiceWithRefreshableToken : ICloudStorageService
    {
        UniTask RefreshToken(CancellationToken cancellationToken);
    }
}
