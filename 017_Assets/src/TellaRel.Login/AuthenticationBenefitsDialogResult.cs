/*
 * The three answers of a dialog: log in, sign up, or skip.
 */
namespace TellaRel.Login
{
    public enum AuthenticationBenefitsDialogResult
    {
        Login,
        SignUp,
        Skip
    }
}
