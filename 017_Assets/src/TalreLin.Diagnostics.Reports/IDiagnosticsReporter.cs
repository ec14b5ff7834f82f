/*
 * Sends a diagnostics report with a user message, cancellable by token.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Diagnostics.Reports
{
    public interface IDiagnosticsReporter
    {
        UniTask Report(string message, CancellationToken cancellationToken = default);
    }
}
