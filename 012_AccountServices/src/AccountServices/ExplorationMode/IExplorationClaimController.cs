/*
 * Declares a cancellable asynchronous refresh that reports a bool; the token defaults to none.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.AccountServices.ExplorationMode
{
    public interface IExplorationClaimController
    {
        UniTask<bool> Refresh(CancellationToken cancellationToken = default);
    }
}
