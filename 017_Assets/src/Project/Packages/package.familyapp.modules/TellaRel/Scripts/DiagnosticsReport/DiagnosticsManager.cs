/*
 * Sends a diagnostics report through an injected IDiagnosticsReporter while driving the app's
 * modal UI, spinner and dialogs. SendReportWithUserDialog can ask the user to confirm first and
 * then hands off to SendReport. SendReport opens a modal, shows the spinner while uploading, and
 * shows a success or error dialog. Both methods link the caller's token with the instance's own
 * token source. Dialog texts are looked up by key in the "TellaRel" string table on every read.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Diagnostics.Reports;
using TellaRel.UserDialogSystem;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace TellaRel
{
    public class DiagnosticsManager
    {
        private readonly IDiagnosticsReporter diagnosticsReporter;
        /// <summary>
        /// Linked into the upload and dialog tokens; the catch blocks in SendReport check it and
        /// skip their error dialogs once it has been cancelled.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Raised after the success dialog returns, also when that dialog was cancelled, because
        /// SuppressCancellationThrow turns cancellation into a result rather than an exception.
        /// </summary>
        public Action OnSendDiagnosticReport;

        public DiagnosticsManager(IDiagnosticsReporter diagnosticsReporter)
        {
            this.diagnosticsReporter = diagnosticsReporter;
        }

        private const string TableReference = "TellaRel";

        /// <summary>
        /// The properties below call this on each access, so their text follows the currently
        /// selected locale.
        /// </summary>
        public static string Localize(string key) => LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);

        private static string NoConnexion_Message => Localize("not_connected_to_internet");

        private static string SomethingWrong_Title => Localize("generic_error_unexpected_title");
        private static string SomethingWrong_Message => Localize("generic_error_unexpected_message");

        /// <summary>
        /// Yes and Ok both read the "ok" key, so the confirm button and the acknowledge button show
        /// the same text.
        /// </summary>
        private static string Yes => Localize("ok");
        private static string No => Localize("cancel");
        private static string Ok => Localize("ok");

        private static string SendBug => Localize("send_diagnostics_title");
        private static string SendBugQuestion => Localize("send_diagnostics_message");
        private static string SendBugConfirmation => Localize("send_diagnostics_success");

        public async UniTask SendReportWithUserDialog(string message, bool confirmation = true, CancellationToken cancellationToken = default)
        {
            CancellationToken linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, this.cancellationTokenSource.Token).Token;
            UserDialogManager userDialogManager = TellaRelManager.Instance.UserDialogManager;

            if (confirmation)
            {
                // The modal is opened here with the caller's token only. On decline it is closed
                // before returning; on accept SendReport opens it again and closes it in its
                // finally block.
                await TellaRelManager.Instance.ShowUIModal(this, cancellationToken);
                // SuppressCancellationThrow returns isCanceled instead of throwing, so cancelling
                // during the question is handled exactly like the user declining.
                var (isCanceled, confirmed) = await userDialogManager.RequestChoice(SendBug, SendBugQuestion, Yes, No).ToUniTask(true,linkedCancellation).SuppressCancellationThrow();

                if (isCanceled || !confirmed)
                {
                    await TellaRelManager.Instance.CloseUIModal(this, cancellationToken);
                    return;
                }
            }

            await SendReport(message, confirmation, cancellationToken);
        }

        public async UniTask SendReport(string message, bool confirmation = true, CancellationToken cancellationToken = default)
        {
            CancellationToken linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, this.cancellationTokenSource.Token).Token;
            UserDialogManager userDialogManager = TellaRelManager.Instance.UserDialogManager;

            try
            {
                await TellaRelManager.Instance.ShowUIModal(this, cancellationToken);
                // The spinner is keyed by this instance as owner, and every path below hides it
                // with the same owner.
                TellaRelManager.Instance.Spinner.SetVisible(true, this);
                await diagnosticsReporter.Report(message, linkedCancellation);
                TellaRelManager.Instance.Spinner.SetVisible(false, this);

                // The success dialog gets the caller's token rather than the linked one and a null
                // second button.
                var (spinner,confirmedCancelation) = await userDialogManager.RequestChoice(SendBug, SendBugConfirmation, Ok,null).ToUniTask(true, cancellationToken).SuppressCancellationThrow();
                OnSendDiagnosticReport?.Invoke();
            }
            catch (DiagnosticsReporterNetworkException)
            {
                // A network failure shows the no-connection message, unless the instance's own
                // source has been cancelled, in which case no dialog appears.
                if (!this.cancellationTokenSource.IsCancellationRequested)
                {
                    TellaRelManager.Instance.Spinner.SetVisible(false, this);
                    var (spinner, confirmedCancelation) = await userDialogManager.RequestChoice(SomethingWrong_Title, NoConnexion_Message, Ok).ToUniTask(true, linkedCancellation).SuppressCancellationThrow();
                }
            }
            catch (Exception ex)
            {
                if (!this.cancellationTokenSource.IsCancellationRequested)
                {
                    Debug.LogError(ex);
                    TellaRelManager.Instance.Spinner.SetVisible(false, this);
                    // Any other failure is logged and shown with the generic message followed by
                    // the exception type and message on a new line.
                    var (spinner, confirmedCancelation) = await userDialogManager.RequestChoice(SomethingWrong_Title, $"{SomethingWrong_Message}\n{ex.GetType()} : {ex.Message}", Ok,null).ToUniTask(true, linkedCancellation).SuppressCancellationThrow();
                }
            }
            finally
            {
                // Runs on success and on every caught failure, so the spinner is hidden and the
                // modal closed whatever the upload did.
                TellaRelManager.Instance.Spinner.SetVisible(false, this);
                await TellaRelManager.Instance.CloseUIModal(this, cancellationToken);
            }
        }
    }
}
