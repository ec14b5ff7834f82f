/*
 * A new instance is online with no delay, so stub calls answer immediately until a test changes
 * either property.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace VALROVIA.Backend.UserBackend.Testing
{
    public class NetworkStub : INetworkStub
    {
        public bool Online { get; set; } = true;

        public float Delay { get; set; }

        public async UniTask Transfer(CancellationToken cancellationToken)
        {
            if (Delay > 0)
                await UniTask.Delay(TimeSpan.FromSeconds(Delay), cancellationToken: cancellationToken);
            // The offline check comes after the wait, so an offline request fails only after the
            // full delay.
            if (!Online)
                throw new BackendNetworkException("The network stub is offline");
        }
    }
}
