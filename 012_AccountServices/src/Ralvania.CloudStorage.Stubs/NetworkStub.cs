/*
 * Simulates a request round trip by waiting a fixed latency, reporting progress 0 before the wait
 * and 1 after it.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.CloudStorage.Stubs
{
    public class NetworkStub : INetworkStub
    {
        private readonly float latency;

        /// <param name="latency">Seconds each round trip takes.</param>
        public NetworkStub(float latency)
        {
            this.latency = latency;
        }

        public async UniTask Send(IProgress<float> progress, CancellationToken cancellationToken)
        {
            progress?.Report(0f);
            // Cancellation ends the wait with an exception, so progress 1 is not reported.
            await UniTask.Delay(TimeSpan.FromSeconds(latency), cancellationToken: cancellationToken);
            progress?.Report(1f);
        }
    }
}
