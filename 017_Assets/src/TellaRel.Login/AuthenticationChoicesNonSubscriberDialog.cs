/*
 * Fixes the choices dialog to the non-subscriber result enum. An extension method lets a dialog
 * manager request it.
 */
using System;
using TellaRel.UserDialogSystem;

namespace TellaRel.Login
{
    public class AuthenticationChoicesNonSubscriberDialog : AuthenticationChoicesDialog<AuthenticationChoicesNonSubscriberDialogResult>
    {
        /// <summary>
        /// Each property maps one button to the enum value of the same name.
        /// </summary>
        protected override AuthenticationChoicesNonSubscriberDialogResult Login => AuthenticationChoicesNonSubscriberDialogResult.Login;
        protected override AuthenticationChoicesNonSubscriberDialogResult Signup => AuthenticationChoicesNonSubscriberDialogResult.Signup;
        protected override AuthenticationChoicesNonSubscriberDialogResult Skip => AuthenticationChoicesNonSubscriberDialogResult.Skip;
    }

    /// <summary>
    /// Provider type for this result type, with no members of its own.
    /// </summary>
    public class AuthenticationChoicesNonSubscriberDialogProvider : UserDialogProvider<AuthenticationChoicesNonSubscriberDialogResult> { }

    public static class AuthenticationChoicesNonSubscriberDialogExtension
    {
        public static IObservable<AuthenticationChoicesNonSubscriberDialogResult> RequestAuthenticationChoicesNonSubscriber(this IUserDialogManager manager)
        {
            // Requests by result type alone, passing null parameters.
            return manager.Request<AuthenticationChoicesNonSubscriberDialogResult>(null);
        }
    }
}
