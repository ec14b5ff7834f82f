/*
 * Declares a view that holds ProfileViewData, plus a delegate type that receives such a view.
 */
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Profiles.Views
{
    public interface IProfileView : IView
    {
        ProfileViewData Profile { get; set; }
    }

    public delegate void ProfileViewDelegate(IProfileView view);
}
