using System.Threading;
using Cysharp.Threading.Tasks;

namespace TalreLin.Diagnostics.Reports
{
    public interface IDiagnosticReportBuilder
    {
        // The report as a zip archive.
        UniTask<byte[]> Build(string message, CancellationToken cancellationToken = default);
    }
}
