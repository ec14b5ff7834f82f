/*
 * Contract for a disposable effect with awaitable Intro and Outro steps, each taking an optional
 * cancellation token.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Transitions {
    public interface ITransitioner : System.IDisposable {
        UniTask Intro(CancellationToken cancellationToken = default(CancellationToken));
        UniTask Outro(CancellationToken cancellationToken = default(CancellationToken));
    }
}
