/*
 * Fixes the choices dialog to the subscriber result enum, with a provider type and an extension
 * method for requesting it from a dialog manager.
 */
using System;
using TellaRel.UserDialogSystem;

namespace TellaRel.Login
{
    public class AuthenticationChoicesSubscriberDialog : AuthenticationChoicesDialog<AuthenticationChoicesSubscriberDialogResult>
    {
        /// <summary>
        /// Each button maps to the enum value of the same name.
        /// </summary>
        protected override AuthenticationChoicesSubscriberDialogResult Login => AuthenticationChoicesSubscriberDialogResult.Login;
        protected override AuthenticationChoicesSubscriberDialogResult Signup => AuthenticationChoicesSubscriberDialogResult.Signup;
        protected override AuthenticationChoicesSubscriberDialogResult Skip => AuthenticationChoicesSubscriberDialogResult.Skip;
    }

    public class AuthenticationChoicesSubscriberDialogProvider : UserDialogProvider<AuthenticationChoicesSubscriberDialogResult> { }

    public static class AuthenticationChoicesSubscriberDialogExtension
    {
        public static IObservable<AuthenticationChoicesSubscriberDialogResult> RequestAuthenticationChoicesSubscriber(this IUserDialogManager manager)
        {
            // Requests by result type alone, passing null parameters.
            return manager.Request<AuthenticationChoicesSubscriberDialogResult>(null);
        }
    }
}
