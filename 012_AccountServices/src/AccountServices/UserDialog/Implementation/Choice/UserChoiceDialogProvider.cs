/*
 * Provides dialogs for bool requests through the generic provider, with no changes.
 */
#nullable enable
namespace TalreLin.AccountServices.UserDialog.Choice
{
    public class UserChoiceDialogProvider : UserDialogProvider<bool>
    {
    }
}
