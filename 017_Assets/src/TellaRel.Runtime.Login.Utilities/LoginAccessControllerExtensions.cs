/*
 * Wraps ILoginAccessController logout in user feedback. One helper asks for confirmation and
 * offers retries through dialogs, and the other shows a spinner while the logout runs. Both log
 * out on the server as well and pass the shared keystore flag through. Both attach the caller's
 * token, so cancelling abandons the wait rather than stopping the logout call itself.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Views.Spinners;
using TellaRel.Login;
using TellaRel.UserDialogSystem;
using UniRx;
using UnityEngine.Localization.Settings;

namespace TellaRel.Runtime.Login.Utilities
{
    public static class LoginAccessControllerExtensions
    {
        private const string TableReference = "TellaRel";

        /// <summary>
        /// Asks the user to confirm the logout of <paramref name="email"/>, then logs out, offering a retry after a failure.
        /// Throws OperationCanceledException when the user declines.
        /// </summary>
        public static async UniTask LogoutWithUserDialog(this ILoginAccessController loginAccess, IUserDialogManager dialogs, string email, int retries, bool removeSharedKeystore, CancellationToken cancellationToken = default)
        {
            // ToUniTask(true, ...) completes on the dialog's first answer; the email is formatted
            // into the localized message.
            var confirmed = await dialogs.RequestChoice(
                    Localize("logout_title"),
                    string.Format(Localize("logout_message"), email),
                    Localize("logout"),
                    Localize("cancel"))
                .ToUniTask(true, cancellationToken);
            if (!confirmed)
            {
                throw new OperationCanceledException("The user chose not to log out.");
            }

            // Loops until a logout succeeds, the user declines a retry, or retries run out.
            while (true)
            {
                // Cancellations are never retried. Once retries reach zero the next failure
                // propagates unchanged; for example, retries = 2 allows three attempts, and the
                // third failure is rethrown. Zero or negative retries allow one attempt.
                try
                {
                    await loginAccess.Logout(logoutServer: true, removeSharedKeystore: removeSharedKeystore).AttachExternalCancellation(cancellationToken);
                    return;
                }
                catch (Exception exception) when (!(exception is OperationCanceledException) && retries > 0)
                {
                    retries--;
                    // The raw exception message is what the user sees.
                    var retry = await dialogs.RequestChoice(
                            Localize("generic_error_unexpected_title"),
                            exception.Message,
                            Localize("retry"),
                            Localize("cancel"))
                        .ToUniTask(true, cancellationToken);
                    if (!retry)
                    {
                        throw new OperationCanceledException("The user chose not to retry the logout.");
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the dialog version, this one never asks or retries; any failure goes straight to
        /// the caller.
        /// </summary>
        public static async UniTask LogoutWithSpinner(this ILoginAccessController loginAccess, SpinnerView spinner, CancellationToken cancellationToken, bool removeSharedKeystore)
        {
            // The spinner is keyed to the login access controller, and the finally block hides it
            // after success, failure or cancellation.
            spinner.SetVisible(true, loginAccess);
            try
            {
                await loginAccess.Logout(logoutServer: true, removeSharedKeystore: removeSharedKeystore).AttachExternalCancellation(cancellationToken);
            }
            finally
            {
                spinner.SetVisible(false, loginAccess);
            }
        }

        private static string Localize(string key)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, key);
        }
    }
}
