/*
 * Declares a checker that exposes an endpoint string and a cancellable asynchronous ping that
 * yields a bool.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.AccountServices.Backend
{
    public interface IConnectionChecker
    {
        string Endpoint { get; }

        UniTask<bool> Ping(CancellationToken cancellationToken);
    }
}
