using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    /// <summary>
    /// The menu of the logged in user's status.
    /// </summary>
    public class LoginAccessStatusMenuView : View
    {
    }
}
