/*
 * Builds the report with the injected builder, then posts the bytes once as application/zip. A
 * connection failure becomes DiagnosticsReporterNetworkException. Other request errors reach the
 * caller as UnityWebRequestException, and cancellation as OperationCanceledException.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.Networking;

namespace TalreLin.Diagnostics.Reports
{
    // Posts the built report (a zip archive) to the diagnostics end point.
    public class DiagnosticsReporter : IDiagnosticsReporter
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Has no default, so it must be set before Report is called.
            /// </summary>
            public string endPoint;
            /// <summary>
            /// Seconds before the upload request is abandoned.
            /// </summary>
            public int timeout = 60;
        }

        private readonly Settings settings;
        private readonly IDiagnosticReportBuilder reportBuilder;

        public DiagnosticsReporter(Settings settings, IDiagnosticReportBuilder reportBuilder)
        {
            this.settings = settings;
            this.reportBuilder = reportBuilder;
        }

        public async UniTask Report(string message, CancellationToken cancellationToken = default)
        {
            // The zip is built before any request is made, so a build failure sends nothing.
            var report = await reportBuilder.Build(message, cancellationToken);
            var uploadHandler = new UploadHandlerRaw(report) { contentType = "application/zip" };

            using (var request = new UnityWebRequest(settings.endPoint, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), uploadHandler))
            {
                request.timeout = settings.timeout;

                try
                {
                    await request.SendWebRequest().WithCancellation(cancellationToken);
                }
                catch (UnityWebRequestException exception) when (exception.Result == UnityWebRequest.Result.ConnectionError)
                {
                    throw new DiagnosticsReporterNetworkException(exception.Error);
                }
            }
        }
    }
}
