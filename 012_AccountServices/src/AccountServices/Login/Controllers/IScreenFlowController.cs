/*
 * Declares an asynchronous, cancellable Play operation for a screen flow controller.
 */
using Cysharp.Threading.Tasks;
using System.Threading;

namespace TalreLin.AccountServices.Login.Controllers
{
    public interface IScreenFlowController
    {
        UniTask Play(CancellationToken cancellationToken);
    }
}
