/*
 * Listens for deep links while initialized and runs one dialog sequence at a time for a
 * diagnostics link. The sequence asks the user, sends the report with the link text as its
 * message, then shows the outcome. The reporting flag drops links that arrive during a sequence,
 * and one cancellation source, cancelled on Dispose, stops any dialog or send in progress.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.Diagnostics.Reports;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Diagnostics
{
    /// <summary>
    /// Sends a diagnostic report when the app is opened with the diagnostics deep link (host or last path segment
    /// "diagnostics"): the user confirms, the report goes with the link as its message, and the user is told how it went.
    /// </summary>
    public class DiagnosticsReporterViewController : IInitializable, IDisposable, IDeepLinkListener
    {
        private const string DeepLinkName = "diagnostics";

        private readonly IDiagnosticsReporter diagnosticsReporter;
        private readonly IUserDialogManager userDialog;
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// True from the start of a sequence until its finally block, which the check in
        /// OnDeepLinkActivated relies on to refuse a parallel sequence.
        /// </summary>
        private bool reporting;

        /// <summary>
        /// Raised only after a report was sent without error, before the confirmation dialog opens.
        /// </summary>
        public event Action OnSendDiagnosticReport;

        private static string SendReportTitle => LegacyLocalizationManager.Get("TalreLin.Diagnostics.SendReport.Title");
        private static string SendReportQuestion => LegacyLocalizationManager.Get("TalreLin.Diagnostics.SendReport.Message");
        private static string SendReportConfirmation => LegacyLocalizationManager.Get("TalreLin.Diagnostics.SendReport.Success");
        private static string NoConnexion => LegacyLocalizationManager.Get("TalreLin.Dialog.NoConnexion.Message");
        private static string SomethingWrong => LegacyLocalizationManager.Get("TalreLin.Dialog.SomethingWrong.Message");
        private static string Yes => LegacyLocalizationManager.Get("TalreLin.Yes");
        private static string No => LegacyLocalizationManager.Get("TalreLin.No");
        private static string Ok => LegacyLocalizationManager.Get("TalreLin.Ok");

        public DiagnosticsReporterViewController(IDiagnosticsReporter diagnosticsReporter, IUserDialogManager userDialog)
        {
            this.diagnosticsReporter = diagnosticsReporter;
            this.userDialog = userDialog;
        }

        public void Initialize()
        {
            Application.deepLinkActivated += OnDeepLinkActivated;
        }

        public void Dispose()
        {
            Application.deepLinkActivated -= OnDeepLinkActivated;
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }

        /// <summary>
        /// Public through IDeepLinkListener, so links can also be passed in other than through
        /// Application.deepLinkActivated.
        /// </summary>
        public void OnDeepLinkActivated(string uri)
        {
            if (!reporting && IsDiagnosticsLink(uri))
            {
                SendReportWithUserDialog(uri).Forget();
            }
        }

        private static bool IsDiagnosticsLink(string uri)
        {
            if (!Uri.TryCreate(uri, UriKind.Absolute, out var link))
            {
                return false;
            }
            // A link with host "diagnostics" matches by host. A path of "/help/diagnostics/" trims
            // to "/help/diagnostics", whose last segment matches. Relative or malformed URIs were
            // rejected above.
            var segments = link.AbsolutePath.TrimEnd('/').Split('/');
            return link.Host == DeepLinkName || segments[segments.Length - 1] == DeepLinkName;
        }

        private async UniTaskVoid SendReportWithUserDialog(string message)
        {
            var cancellationToken = cancellationTokenSource.Token;
            reporting = true;
            try
            {
                // SuppressCancellationThrow turns cancellation into the cancelled flag, so a
                // cancelled or declined question ends quietly, and the finally still clears
                // reporting.
                var (cancelled, confirmed) = await userDialog.RequestChoice(SendReportTitle, SendReportQuestion, Yes, No)
                    .ToUniTask(cancellationToken: cancellationToken).SuppressCancellationThrow();
                if (cancelled || !confirmed)
                {
                    return;
                }

                string result;
                try
                {
                    await diagnosticsReporter.Report(message, cancellationToken);
                    result = SendReportConfirmation;
                    OnSendDiagnosticReport?.Invoke();
                }
                catch (DiagnosticsReporterNetworkException)
                {
                    // A network failure gets the no-connection message; any other failure is
                    // logged with its cause and gets the generic message.
                    result = NoConnexion;
                }
                catch (Exception e) when (!(e is OperationCanceledException))
                {
                    Debug.LogException(new Exception("The diagnostic report could not be sent", e));
                    result = SomethingWrong;
                }

                // The result dialog offers only Ok, and its answer is ignored.
                await userDialog.RequestChoice(SendReportTitle, result, Ok, null)
                    .ToUniTask(cancellationToken: cancellationToken).SuppressCancellationThrow();
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                reporting = false;
            }
        }
    }
}
