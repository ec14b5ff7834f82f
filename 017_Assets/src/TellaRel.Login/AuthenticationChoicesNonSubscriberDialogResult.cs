/*
 * Answers of the non-subscriber choices dialog: log in, sign up, skip.
 */
namespace TellaRel.Login
{
    public enum AuthenticationChoicesNonSubscriberDialogResult
    {
        Login,
        Signup,
        Skip
    }
}
