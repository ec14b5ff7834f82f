using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.CloudStorage.Stubs
{
    /// <summary>Stands in for the network's round trip.</summary>
    public interface INetworkStub
    {
        UniTask Send(IProgress<float> progress, CancellationToken cancellationToken);
    }
}
