/*
 * A cloud storage stub whose token refresh is simulated by sending a null request through the
 * network stub, the same one handed to the base stub, so a refresh goes through the simulated
 * network like the stub's other calls.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Stubs;

namespace Ralvania.Synchronization.Stubs
{
    public class CloudStorageServiceStubWithRefresh : CloudStorageServiceStub, ICloudStorageServiceWithRefreshableToken
    {
        private readonly INetworkStub networkStub;

        public CloudStorageServiceStubWithRefresh(string authToken, INetworkStub networkStub, ICloudStorageStub storageStub)
            : base(authToken, networkStub, storageStub)
        {
            this.networkStub = networkStub;
        }

        public UniTask RefreshToken(CancellationToken cancellationToken)
        {
            return networkStub.Send(null, cancellationToken);
        }
    }
}
