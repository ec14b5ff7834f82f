/*
 * Answers of the subscriber choices dialog: log in, sign up, skip.
 */
namespace TellaRel.Login
{
    public enum AuthenticationChoicesSubscriberDialogResult
    {
        Login,
        Signup,
        Skip
    }
}
