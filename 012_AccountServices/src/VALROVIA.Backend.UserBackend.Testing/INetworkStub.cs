using System.Threading;
using Cysharp.Threading.Tasks;

namespace VALROVIA.Backend.UserBackend.Testing
{
    /// <summary>
    /// The network as the backend stubs see it: a delay per request, or no connection.
    /// </summary>
    public interface INetworkStub
    {
        bool Online { get; set; }

        float Delay { get; set; }

        /// <summary>Waits the delay; throws <see cref="BackendNetworkException"/> when offline.</summary>
        UniTask Transfer(CancellationToken cancellationToken);
    }
}
